/*
 * Entry point that configures Windows Forms, then runs the database setup dialog.
 */
using System;
using PrineZo;

namespace SymeVo;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        ApplicationConfiguration.Initialize();
        LorleVelAppIcon.Install();
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

        using FormInstallProgress form = new();
        System.Windows.Forms.Application.Run(form);
        // Application.Run returns after the form closes, so the process exit code is the dialog's
        // result.
        Environment.Exit(form.ExitCode);
    }
}
