/*
 * Hands an update installer to a detached PowerShell helper so the installer runs only after this
 * process has exited and released its EXE. Start writes the script that BuildScript produces to a
 * per-process file, launches it hidden and returns at once. The script polls until this process is
 * gone and checks that the EXE opens with no sharing; meanwhile it kills other PrineZo processes
 * on the same path. It then starts the installer, even when the deadline passed. CanBeReplaced
 * runs the same exclusive-open check from C#.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace PrineZo;

/// <summary>
/// Starts an update installer and hands the current EXE path to a helper
/// that waits until this process is gone before the installer copies files.
/// </summary>
public static class UpdateInstallerHandoff
{
    /// <summary>
    /// Upper bound on how long the helper waits; BuildScript turns it into whole minutes for the
    /// script's deadline.
    /// </summary>
    public static readonly TimeSpan WaitLimit = TimeSpan.FromMinutes(3);

    /// <summary>
    /// Writes a one-shot helper script and starts it detached; the helper waits for this
    /// process to exit and then starts the installer. Returns false if the helper could not
    /// be written or started. scriptDirectory is where the helper is written (the temp
    /// folder when blank).
    /// </summary>
    public static bool Start(string installer, string? arguments, string exeToUnlock, string? workingDirectory = null, bool useShellExecute = true, string? scriptDirectory = null)
    {
        // Without an installer or an EXE path the script would have nothing to run or wait on, so
        // nothing is written.
        if (string.IsNullOrWhiteSpace(installer) || string.IsNullOrWhiteSpace(exeToUnlock))
            return false;

        // The helper watches this process id. The id is also part of the script and log names, so
        // two running copies write separate files.
        var leadProcessId = Environment.ProcessId;
        var scriptDir = string.IsNullOrWhiteSpace(scriptDirectory) ? Path.GetTempPath() : scriptDirectory!;
        var scriptPath = Path.Combine(scriptDir, $"LorleVel-update-wait-{leadProcessId.ToString(CultureInfo.InvariantCulture)}.ps1");
        var script = BuildScript(
            leadProcessId,
            exeToUnlock,
            installer,
            arguments ?? string.Empty,
            workingDirectory ?? string.Empty,
            useShellExecute);

        try
        {
            // Written with a UTF-8 byte-order mark so Windows PowerShell reads non-ASCII
            // characters in the quoted paths correctly.
            File.WriteAllText(scriptPath, script, new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("The update waiter could not be written. " + ex.Message);
            return false;
        }

        // Prefer the full System32 path to Windows PowerShell; when it is missing, fall back to
        // whatever powershell.exe the search path resolves.
        var powershell = Path.Combine(Environment.SystemDirectory, "WindowsPowerShell", "v1.0", "powershell.exe");
        if (!File.Exists(powershell))
            powershell = "powershell.exe";

        try
        {
            // -ExecutionPolicy Bypass lets the unsigned temp script run, -NoProfile keeps user
            // profiles out, and the window is hidden. Process.Start does not wait, so this process
            // can exit and let the helper proceed.
            var helper = new ProcessStartInfo
            {
                FileName = powershell,
                Arguments = $"-NoProfile -ExecutionPolicy Bypass -WindowStyle Hidden -File \"{scriptPath}\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = Path.GetTempPath(),
            };

            Process.Start(helper);
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("The update waiter could not be started. " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// True when the EXE no longer has a write lock (exclusive FileShare.None open succeeds).
    /// </summary>
    public static bool CanBeReplaced(string? path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return false;

        try
        {
            // FileShare.None throws while any other handle is open on the file, including the one
            // held for a running EXE, so success means the file is free.
            using var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
            return stream.CanRead;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static string BuildScript(int processId, string exeToUnlock, string installer, string arguments, string workingDirectory, bool useShellExecute = true)
    {
        var workDir = string.IsNullOrWhiteSpace(workingDirectory) ? Path.GetTempPath() : workingDirectory;
        // A count of whole minutes, used in AddMinutes below: a WaitLimit of 3 minutes gives 3,
        // and Math.Max keeps it at least 1 for a sub-minute limit.
        var waitSeconds = Math.Max(1, (int)WaitLimit.TotalMinutes);
        var sb = new StringBuilder();
        // 'Continue' lets a failing command report and move on, so the installer step still runs.
        sb.AppendLine("$ErrorActionPreference = 'Continue'");
        sb.AppendLine($"$leadId = {processId.ToString(CultureInfo.InvariantCulture)}");
        // Every path and argument is embedded as a single-quoted literal via PsQuote, so
        // PowerShell expands no variables or subexpressions in it.
        sb.AppendLine($"$exe = {PsQuote(exeToUnlock)}");
        sb.AppendLine($"$installer = {PsQuote(installer)}");
        sb.AppendLine($"$arguments = {PsQuote(arguments)}");
        sb.AppendLine($"$work = {PsQuote(workDir)}");
        sb.AppendLine($"$log = {PsQuote(Path.Combine(Path.GetTempPath(), $"LorleVel-update-wait-{processId.ToString(CultureInfo.InvariantCulture)}.log"))}");
        sb.AppendLine($"$deadline = (Get-Date).AddMinutes({waitSeconds.ToString(CultureInfo.InvariantCulture)})");
        sb.AppendLine("function Write-WaitLog([string]$line) {");
        sb.AppendLine("  Add-Content -Path $log -Value ((Get-Date).ToString('o') + ' ' + $line)");
        sb.AppendLine("}");
        sb.AppendLine("function Test-Replaceable([string]$path) {");
        sb.AppendLine("  if (-not (Test-Path -LiteralPath $path)) { return $false }");
        sb.AppendLine("  try {");
        sb.AppendLine("    $stream = [System.IO.File]::Open($path, [System.IO.FileMode]::Open, [System.IO.FileAccess]::Read, [System.IO.FileShare]::None)");
        sb.AppendLine("    $stream.Close()");
        sb.AppendLine("    return $true");
        sb.AppendLine("  } catch {");
        sb.AppendLine("    return $false");
        sb.AppendLine("  }");
        sb.AppendLine("}");
        sb.AppendLine("function Stop-Holders([string]$path) {");
        sb.AppendLine("  Get-Process -Name 'PrineZo' -ErrorAction SilentlyContinue | ForEach-Object {");
        sb.AppendLine("    $proc = $_");
        sb.AppendLine("    if ($proc.Id -eq $leadId) { return }");
        sb.AppendLine("    $image = $null");
        sb.AppendLine("    try { $image = $proc.Path } catch { }");
        // Only other PrineZo processes running this same EXE path are closed, so copies installed
        // elsewhere are left alone.
        sb.AppendLine("    if ($image -and ($image -eq $path)) {");
        sb.AppendLine("      Write-WaitLog ('closing PrineZo ' + $proc.Id)");
        sb.AppendLine("      try { $proc.Kill() } catch { }");
        sb.AppendLine("    }");
        sb.AppendLine("  }");
        sb.AppendLine("}");
        sb.AppendLine("Write-WaitLog 'waiting for LorleVel to release the program file'");
        sb.AppendLine("try {");
        // Each pass: while the lead process exists, poll every 200 ms. Once it is gone, break if
        // the EXE opens exclusively; otherwise close other PrineZo copies holding it and retry
        // after 300 ms.
        sb.AppendLine("  while ((Get-Date) -lt $deadline) {");
        sb.AppendLine("    $lead = $null");
        sb.AppendLine("    try { $lead = Get-Process -Id $leadId -ErrorAction SilentlyContinue } catch { $lead = $null }");
        sb.AppendLine("    if ($lead) {");
        sb.AppendLine("      Start-Sleep -Milliseconds 200");
        sb.AppendLine("      continue");
        sb.AppendLine("    }");
        sb.AppendLine("    if (Test-Replaceable $exe) {");
        sb.AppendLine("      Write-WaitLog 'program file can be replaced'");
        sb.AppendLine("      Start-Sleep -Milliseconds 300");
        sb.AppendLine("      break");
        sb.AppendLine("    }");
        sb.AppendLine("    Stop-Holders $exe");
        sb.AppendLine("    Start-Sleep -Milliseconds 300");
        sb.AppendLine("  }");
        // An error and an expired deadline both end the wait and fall through to starting the
        // installer.
        sb.AppendLine("} catch {");
        sb.AppendLine("  Write-WaitLog $_.Exception.Message");
        sb.AppendLine("}");
        sb.AppendLine("try {");
        sb.AppendLine("  $psi = New-Object System.Diagnostics.ProcessStartInfo");
        sb.AppendLine("  $psi.FileName = $installer");
        sb.AppendLine("  $psi.Arguments = $arguments");
        // The caller's UseShellExecute choice is fixed into the script as a literal $true or
        // $false.
        sb.AppendLine($"  $psi.UseShellExecute = {(useShellExecute ? "$true" : "$false")}");
        sb.AppendLine("  $psi.WorkingDirectory = $work");
        sb.AppendLine("  [System.Diagnostics.Process]::Start($psi) | Out-Null");
        sb.AppendLine("  Write-WaitLog 'started installer'");
        sb.AppendLine("} catch {");
        sb.AppendLine("  Write-WaitLog $_.Exception.Message");
        sb.AppendLine("}");
        return sb.ToString();
    }

    private static string PsQuote(string value)
    {
        // Inside a PowerShell single-quoted string an apostrophe is written twice, so it's becomes
        // 'it''s'; null becomes ''.
        return "'" + (value ?? string.Empty).Replace("'", "''", StringComparison.Ordinal) + "'";
    }
}
