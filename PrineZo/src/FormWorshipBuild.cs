/*
 * Shows the result of a playlist or EasyWorship build as a dialog. The constructor lays the form
 * out from a WorshipBuildOutcome: a title chosen by route, three lists for included items, missing
 * items and run-sheet notes, and a bottom bar with help and close buttons. ShowForScreenshot fills
 * an outcome with sample text and shows it. The outcome is kept in a field so that OpenFolder can
 * read its folder when the optional open-folder button is clicked.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;
using RockBottomBar = PrineZo.UI.RockBottomBar;
using RockPillButton = PrineZo.UI.RockPillButton;
using RockTheme = PrineZo.UI.RockTheme;
using LorleVelToolTips = PrineZo.UI.LorleVelToolTips;

namespace PrineZo {
  /// <summary>Branded result report for playlist/EasyWorship build.</summary>
  public class FormWorshipBuild : Form {
    /// <summary>
    /// Read again after construction by OpenFolder.
    /// </summary>
    private readonly WorshipBuildOutcome _outcome;

    /// <summary>
    /// Builds a sample outcome with one included list, two missing entries and a sample folder,
    /// then shows it; the using block disposes the form once OwnedDialog.Show returns.
    /// </summary>
    public static void ShowForScreenshot(Form owner) {
      WorshipBuildOutcome outcome = new WorshipBuildOutcome {
        Route        = PlaylistRoute.DragIn,
        PromptOperator = true,
        Message      = Strings.Get("Worship_RouteDrag"),
        Folder       = Strings.Get("Worship_SampleFolder"),
        Included     = { "LorleVel Announcements", "Amazing Grace" },
        Missing      = { Strings.Get("Worship_MissingSermon"),
                         string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Get("Worship_MissingSong"), "How Great Thou Art") }
      };
      using (FormWorshipBuild form = new FormWorshipBuild(outcome)) {
        OwnedDialog.Show(owner, form);
      }
    }

    public FormWorshipBuild(WorshipBuildOutcome outcome) {
      LorleVelToolTips.Attach(this);
      _outcome = outcome;

      // Only the EasyWorship route gets its own title; DragIn and every other route use the
      // playlist title.
      string title = outcome.Route == PlaylistRoute.EasyWorship ? Strings.Get("Worship_EasyTitle")
                                                                : Strings.Get("Worship_PlaylistTitle");
      WorshipChrome.Apply(this, title, 900, 640);
      Controls.Add(WorshipChrome.Header(title, 900));

      RockBottomBar bar = new RockBottomBar { Dock = DockStyle.Bottom, Height = 72 };
      RockPillButton help  = WorshipChrome.Help(delegate {
        HelpForms.FormGeneralHelp.Show(this, title,
          Strings.Get("Worship_BuildHelp"), "Media Library", null, null);
      });
      RockPillButton close = WorshipChrome.Close(delegate { Close(); });
      bar.Controls.Add(help); bar.Controls.Add(close);
      // Buttons are repositioned on each bar resize, and once right away so they are placed before
      // the first resize.
      bar.Resize += delegate { WorshipChrome.Place(bar, help, close); };
      Controls.Add(bar);
      WorshipChrome.Place(bar, help, close);

      Panel content = new Panel { Dock = DockStyle.Fill, BackColor = RockTheme.Page };
      Controls.Add(content);
      // Brought to the front so it is docked last and fills only the space left by the header and
      // the bottom bar.
      content.BringToFront();

      Label labelRoute = new Label {
        Name = "LabelRoute", Text = outcome.Message, Location = new Point(16, 16), Size = new Size(860, 72),
        Font = new System.Drawing.Font("Segoe UI Semibold", 14F), ForeColor = RockTheme.Header
      };
      content.Controls.Add(labelRoute);

      Label included = new Label {
        Text = Strings.Get("Worship_IncludedHeading"), Location = new Point(16, 100), AutoSize = true,
        Font = new System.Drawing.Font("Segoe UI Semibold", 14F)
      };
      content.Controls.Add(included);

      ListBox lbIncluded = new ListBox {
        Name = "ListIncluded", Location = new Point(16, 132), Size = new Size(280, 220)
      };
      LorleVelToolTips.Set(lbIncluded, "WorshipBuild_ListIncluded_ToolTip", false);
      // Cast to object because ListBox item collections take an object array.
      lbIncluded.Items.AddRange(outcome.Included.Cast<object>().ToArray());
      content.Controls.Add(lbIncluded);

      Label missing = new Label {
        Text = Strings.Get("Worship_MissingHeading"), Location = new Point(312, 100), AutoSize = true,
        Font = new System.Drawing.Font("Segoe UI Semibold", 14F)
      };
      content.Controls.Add(missing);

      ListBox lbMissing = new ListBox {
        Name = "ListMissing", Location = new Point(312, 132), Size = new Size(280, 220)
      };
      LorleVelToolTips.Set(lbMissing, "WorshipBuild_ListMissing_ToolTip", false);
      lbMissing.Items.AddRange(outcome.Missing.Cast<object>().ToArray());
      content.Controls.Add(lbMissing);

      Label runSheet = new Label {
        Name = "LabelRunSheetNotes",
        Text = Strings.Get("Worship_RunSheetNotes"),
        Location = new Point(608, 100), AutoSize = true,
        Font = new System.Drawing.Font("Segoe UI Semibold", 14F)
      };
      content.Controls.Add(runSheet);

      ListBox lbRunSheet = new ListBox {
        Name = "ListRunSheetNotes", Location = new Point(608, 132), Size = new Size(260, 220)
      };
      LorleVelToolTips.Set(lbRunSheet, "Worship_RunSheetNotes_ToolTip", false);
      // Notes may be null, which gives an empty list; Included and Missing are used without such a
      // guard.
      lbRunSheet.Items.AddRange((outcome.Notes ?? new List<string>()).Cast<object>().ToArray());
      content.Controls.Add(lbRunSheet);

      // The open-folder button appears only when a folder string is present; an empty string means
      // no button.
      if (outcome.Folder.Length > 0) {
        RockPillButton open = new RockPillButton {
          Name = "ButtonOpenFolder", Text = Strings.Get("Worship_OpenFolder"), CenterText = true, IsPrimary = true,
          Font = new System.Drawing.Font("Segoe UI Semibold", 12F), Size = new Size(220, 48), Location = new Point(16, 430)
        };
        LorleVelToolTips.Set(open, "Worship_ButtonOpenFolder_ToolTip", false);
        open.Click += delegate { OpenFolder(); };
        content.Controls.Add(open);
      }

      // Pressing Escape clicks the close button.
      CancelButton = close;
    }

    private void OpenFolder() {
      // A folder path that no longer exists, such as the screenshot sample, makes the click do
      // nothing.
      if (!Directory.Exists(_outcome.Folder)) {
        return;
      }
      // Shell execute is needed so a directory path is opened by the shell instead of being run as
      // a program.
      Process.Start(new ProcessStartInfo(_outcome.Folder) { UseShellExecute = true });
    }
  }
}
