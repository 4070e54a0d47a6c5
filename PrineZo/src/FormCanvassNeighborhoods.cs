/*
 * Lists the census block groups nearest the latitude and longitude kept in settings, shows the age
 * breakdown of the chosen one, and can save it as a canvass area or print an age report for all of
 * them. The constructor builds the controls, wires their events, and starts a search when the form
 * is shown, either in sample mode or when a key is already present. FindAsync replaces _places,
 * then Fill rebuilds the list and selects the first row. Selecting a row raises
 * SelectedIndexChanged, which runs ShowAges and decides whether an area can be made. Open reads
 * SavedAreaId after the modal dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.HelpForms;
using PrineZo.UI;

namespace PrineZo;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class FormCanvassNeighborhoods : Form
{
  /// <summary>
  /// Limited to 1 through 20 and set to 3 in the constructor; FindAsync reads it as the number of
  /// places to fetch.
  /// </summary>
  private readonly NumericUpDown _count = new();
  /// <summary>
  /// Masked entry for the census key; sample mode never loads the stored key into it.
  /// </summary>
  private readonly TextBox _key = new();
  private readonly ListView _list = new();
  private readonly ListView _ages = new();
  private readonly LinkLabel _status = new();
  private readonly RockPillButton _find;
  private readonly RockPillButton _make;
  private readonly RockPillButton _print;
  /// <summary>
  /// In sample mode the form uses built-in places, ignores the key, and never writes the key or an
  /// area.
  /// </summary>
  private readonly bool _sample;
  /// <summary>
  /// Replaced as a whole on each search; Fill shows it, list items point back to its entries
  /// through Tag, and PrintAges reports on all of it.
  /// </summary>
  private List<CensusNeighborhood> _places = new();

  /// <summary>
  /// Any status message containing this text gets that span turned into a clickable link by
  /// SetStatus.
  /// </summary>
  private const string KeySignupText = "api.census.gov/data/key_signup.html";

  // Smallest width of the ages panel. Keeps each age row on a single line.
  private const int AgePanelMinWidth = 370;

  /// <summary>
  /// Stays 0 unless MakeArea saves an area; a later save in the same session overwrites it.
  /// </summary>
  public int SavedAreaId { get; private set; }

  public FormCanvassNeighborhoods(bool sample)
  {
    _sample = sample;
    Name = nameof(FormCanvassNeighborhoods);
    Text = Strings.Get("Census_Closest");
    AutoScaleMode = AutoScaleMode.Dpi;
    Font = new Font("Segoe UI", 11f);
    BackColor = RockTheme.Page;
    FormBorderStyle = FormBorderStyle.Sizable;
    StartPosition = FormStartPosition.CenterScreen;
    ClientSize = new Size(1180, 720);
    MinimumSize = SizeFromClientSize(new Size(900, 560));

    RockHeaderBar header = new() { Dock = DockStyle.Top, Height = 48 };
    header.Controls.Add(new Label
    {
      Text = Strings.Get("Census_Closest"),
      Dock = DockStyle.Fill,
      ForeColor = RockTheme.HeaderText,
      BackColor = RockTheme.Header,
      Font = new Font("Segoe UI Semibold", 16f),
      TextAlign = ContentAlignment.MiddleLeft,
      Padding = new Padding(16, 0, 16, 0)
    });

    // A flow of pills that wraps, so nothing runs off the edge.
    FlowLayoutPanel row = new()
    {
      Name = "PanelCensusChoices",
      Dock = DockStyle.Top,
      AutoSize = true,
      AutoSizeMode = AutoSizeMode.GrowAndShrink,
      Padding = new Padding(12, 8, 12, 8),
      WrapContents = true,
      AutoScroll = false
    };

    _count.Name = "NumericNeighborhoodCount";
    _count.Minimum = 1m;
    _count.Maximum = 20m;
    _count.Value = 3m;
    _count.Width = 70;
    _count.Margin = new Padding(4, 11, 12, 0);
    LorleVelToolTips.Set(_count, "Census_Count_ToolTip");

    _key.Name = "TextCensusKey";
    _key.Width = 260;
    _key.Margin = new Padding(4, 11, 8, 0);
    _key.UseSystemPasswordChar = true;
    if (!sample)
    {
      _key.Text = CensusKeyStore.Read();
    }
    LorleVelToolTips.Set(_key, "Census_Key_ToolTip");

    _find = Pill("ButtonFindNeighborhoods", Strings.Get("Census_Find"),
        "Census_Find_ToolTip", async (_, _) => await FindAsync());
    FitPill(_find, 260);
    RockPillButton saveKey = Pill("ButtonSaveCensusKey", Strings.Get("Census_SaveKey"),
        "Census_SaveKey_ToolTip", (_, _) => SaveKey());
    FitPill(saveKey, 220);

    row.Controls.Add(Caption("LabelNeighborhoodCount", Strings.Get("Census_CountLabel")));
    row.Controls.Add(_count);
    row.Controls.Add(_find);
    // The flow break moves the key caption, box and save button onto a second line.
    row.SetFlowBreak(_find, true);

    row.Controls.Add(Caption("LabelCensusKey", Strings.Get("Census_KeyLabel")));
    row.Controls.Add(_key);
    row.Controls.Add(saveKey);

    LinkLabel keyLink = new()
    {
      Name = "LinkGetCensusKey",
      Text = Strings.Get("Census_GetKeyLink"),
      AutoSize = true,
      Margin = new Padding(12, 14, 4, 0),
      LinkBehavior = LinkBehavior.HoverUnderline
    };
    keyLink.LinkClicked += (_, _) => CensusKeyStore.OpenSignupPage();
    LorleVelToolTips.Set(keyLink, "Census_KeyLink_ToolTip");
    row.Controls.Add(keyLink);

    // List and ages are in a resizable splitter so the ages stay readable.
    _list.Name = "ListClosestNeighborhoods";
    _list.Dock = DockStyle.Fill;
    _list.View = View.Details;
    _list.FullRowSelect = true;
    _list.GridLines = true;
    _list.MultiSelect = false;
    _list.HideSelection = false;
    _list.HeaderStyle = ColumnHeaderStyle.Nonclickable;
    _list.Columns.Add(Strings.Get("Census_ColNeighborhood"), 320);
    _list.Columns.Add(Strings.Get("Census_ColMiles"), 110, HorizontalAlignment.Right);
    _list.Columns.Add(Strings.Get("Census_ColHomes"), 110, HorizontalAlignment.Right);
    _list.Columns.Add(Strings.Get("Census_ColVisited"), 130, HorizontalAlignment.Right);
    // Row selection is the only place the Make button is re-enabled after a search.
    _list.SelectedIndexChanged += (_, _) => ShowAges();
    LorleVelToolTips.Set(_list, "Census_List_ToolTip");

    _ages.Name = "ListNeighborhoodAges";
    _ages.Dock = DockStyle.Fill;
    _ages.View = View.Details;
    _ages.GridLines = true;
    _ages.HeaderStyle = ColumnHeaderStyle.Nonclickable;
    _ages.Columns.Add(Strings.Get("Census_ColAge"), 180);
    _ages.Columns.Add(Strings.Get("Census_ColPeople"), 100, HorizontalAlignment.Right);
    _ages.Columns.Add(Strings.Get("Census_ColShare"), 100, HorizontalAlignment.Right);
    LorleVelToolTips.Set(_ages, "Census_Ages_ToolTip");

    SplitContainer split = new()
    {
      Name = "SplitNeighborhoods",
      Dock = DockStyle.Fill,
      Orientation = Orientation.Vertical,
      FixedPanel = FixedPanel.None
    };
    split.Panel1.Controls.Add(_list);
    split.Panel2.Controls.Add(_ages);

    // The ages panel keeps a readable width.
    split.SizeChanged += (_, _) => FitAgePanel(split);
    split.Panel2.SizeChanged += (_, _) => FitAgeColumns();
    Shown += (_, _) => FitAgePanel(split);

    Panel bottom = new() { Name = "PanelNeighborhoodButtons", Dock = DockStyle.Bottom,
      Height = 104, BackColor = RockTheme.Page };
    _status.Name = "LabelCensusStatus";
    _status.AutoSize = false;
    _status.Bounds = new Rectangle(16, 4, 1100, 36);
    _status.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    _status.LinkBehavior = LinkBehavior.HoverUnderline;
    // OpenLink acts only when the link data is exactly the sign-up address.
    _status.LinkClicked += (_, e) => OpenLink(e.Link?.LinkData as string);
    SetStatus(Strings.Get("Census_Intro"));

    _make = Pill("ButtonMakeCanvassArea", Strings.Get("Census_MakeArea"), "Census_MakeArea_ToolTip",
        (_, _) => MakeArea());
    _make.Bounds = new Rectangle(16, 46, 320, 48);
    _make.Enabled = false;

    _print = Pill("ButtonPrintAgeReport", Strings.Get("Census_PrintAges"),
        "Census_PrintAges_ToolTip", (_, _) => PrintAges());
    _print.Bounds = new Rectangle(348, 46, 280, 48);
    _print.Enabled = false;

    RockPillButton help = Pill("ButtonNeighborhoodsHelp", Strings.Get("Canvass_Help"),
        "Census_Help_ToolTip", (_, _) => FormGeneralHelp.Show(this, Strings.Get("Census_Closest"),
        Strings.Get("Census_HelpBody"), "Classes", null, null));
    help.IsDanger = true;
    help.ForeColor = RockTheme.Danger;

    RockPillButton close = Pill("ButtonCloseNeighborhoods", Strings.Get("Canvass_Close"),
        "Census_Close_ToolTip", (_, _) => Close());

    bottom.Controls.Add(_status);
    bottom.Controls.Add(_make);
    bottom.Controls.Add(_print);
    bottom.Controls.Add(help);
    bottom.Controls.Add(close);
    // Right-aligns Close and Help: at a 1180 wide client, left is 1180-16-140 = 1024, so Close
    // spans 1024 to 1164 and Help starts at 872; status text gets the full width less 32, never
    // below 200.
    bottom.Resize += (_, _) =>
    {
      int left = bottom.ClientSize.Width - 16 - 140;
      close.Bounds = new Rectangle(left, 46, 140, 48);
      help.Bounds = new Rectangle(left - 12 - 140, 46, 140, 48);
      _status.Width = Math.Max(200, bottom.ClientSize.Width - 32);
    };

    // Added in this order so the header docks first at the top, the choices row under it, the
    // button panel at the bottom, and the splitter fills the rest.
    Controls.Add(split);
    Controls.Add(bottom);
    Controls.Add(row);
    Controls.Add(header);
    // Searches on its own only when the result needs no typing: sample data, or a key already in
    // the box.
    Shown += async (_, _) => { if (_sample || _key.Text.Length > 0) await FindAsync(); };
  }

  /// <summary>
  /// Shows the form modally and returns the saved area id, 0 when nothing was saved; the value is
  /// read before the using block disposes the form.
  /// </summary>
  public static int Open(Form owner, bool sample)
  {
    using FormCanvassNeighborhoods form = new(sample);
    OwnedDialog.ShowDialogInFront(owner, form);
    return form.SavedAreaId;
  }

  /// <summary>
  /// Disables all three action buttons while loading; Find comes back in finally, Print only
  /// through Fill, Make only through ShowAges, so after a failure Make and Print stay off and the
  /// old list stays on screen.
  /// </summary>
  private async Task FindAsync()
  {
    _find.Enabled = false;
    _make.Enabled = false;
    _print.Enabled = false;
    SetStatus(Strings.Get("Census_Loading"));
    try
    {
      int areas = (int)_count.Value;
      if (_sample)
      {
        // Sample mode takes at most the three built-in places, so a count above 3 still shows
        // three.
        _places = Sample().Take(areas).ToList();
        Fill(CensusProblem.None);
        return;
      }

      Properties.Settings settings = Properties.Settings.Default;
      (List<CensusNeighborhood> places, CensusProblem problem) = await CensusNeighborhoods.LoadAsync(
          settings.CanvassMapLatitude, settings.CanvassMapLongitude, areas, _key.Text);
      if (places.Count > 0)
      {
        // Visits from the start of 2000 through tomorrow are read on a worker thread, then
        // CountVisited fills each place's Visited count; this is skipped when nothing was found.
        List<CanvassVisitReportRow> visits = await Task.Run(() => CanvassDatabase.Instance
            .ListVisitReport(new DateTime(2000, 1, 1), DateTime.Today.AddDays(1)));
        CensusNeighborhoods.CountVisited(places, visits);
      }
      _places = places;
      Fill(problem);
    }
    catch (Exception ex)
    {
      SimpleFileLogger.LogWarning("Closest neighborhoods could not be shown.", ex);
      SetStatus(Strings.Get("Census_Offline"));
    }
    finally
    {
      _find.Enabled = true;
    }
  }

  /// <summary>
  /// Rebuilds the list from _places, then picks the status text from the problem code; any code not
  /// matched, such as None, shows the found count.
  /// </summary>
  private void Fill(CensusProblem problem)
  {
    _list.BeginUpdate();
    _list.Items.Clear();
    foreach (CensusNeighborhood place in _places)
    {
      ListViewItem item = new(place.Label) { Tag = place };
      item.SubItems.Add(place.Miles.ToString("0.0", CultureInfo.CurrentCulture));
      // Homes may be missing, shown as a dash instead of a number.
      item.SubItems.Add(place.Homes is int h
          ? h.ToString("N0", CultureInfo.CurrentCulture) : "—");
      item.SubItems.Add(place.Visited.ToString("N0", CultureInfo.CurrentCulture));
      _list.Items.Add(item);
    }
    _list.EndUpdate();
    string resource = problem switch
    {
      CensusProblem.NoChurchPlace => Strings.Get("Census_NoChurchPlace"),
      CensusProblem.Offline => Strings.Get("Census_Offline"),
      CensusProblem.NeedKey => Strings.Get("Census_NeedKey"),
      CensusProblem.KeyNotActive => Strings.Get("Census_KeyNotActive"),
      CensusProblem.NumbersFailed => Strings.Get("Census_NumbersFailed"),
      _ => string.Format(CultureInfo.CurrentCulture, Strings.Get("Census_Found"), _places.Count)
    };
    SetStatus(resource);
    _print.Enabled = _places.Count > 0;
    // Selecting the first row raises SelectedIndexChanged, which shows its ages at once.
    if (_list.Items.Count > 0) _list.Items[0].Selected = true;
  }

  /// <summary>
  /// Make needs at least three corners, the fewest that enclose an area. Ages appear only when
  /// there is one count per age band; otherwise the ages list is left empty.
  /// </summary>
  private void ShowAges()
  {
    CensusNeighborhood? place = Selected();
    _make.Enabled = place is not null && place.Corners.Count >= 3;
    _ages.BeginUpdate();
    _ages.Items.Clear();
    if (place is not null && place.Ages.Length == CensusNeighborhoods.AgeBands.Length)
    {
      // The floor of 1 avoids dividing by zero when every band is 0. For the first sample, the
      // total is 1310, so 520 people show as 520/1310 ≈ 0.397, formatted "40%".
      int total = Math.Max(1, place.Ages.Sum());
      for (int i = 0; i < place.Ages.Length; i++)
      {
        ListViewItem item = new(Strings.Get(CensusNeighborhoods.AgeBands[i]));
        item.SubItems.Add(place.Ages[i].ToString("N0", CultureInfo.CurrentCulture));
        item.SubItems.Add((place.Ages[i] / (double)total).ToString("P0", CultureInfo.CurrentCulture));
        _ages.Items.Add(item);
      }
    }
    _ages.EndUpdate();
  }

  private CensusNeighborhood? Selected()
  {
    // Tag holds the place Fill attached to the row.
    return _list.SelectedItems.Count > 0 ? _list.SelectedItems[0].Tag as CensusNeighborhood : null;
  }

  private void MakeArea()
  {
    CensusNeighborhood? place = Selected();
    if (place is null)
    {
      SetStatus(Strings.Get("Census_PickFirst"));
      return;
    }
    // Sample mode reports a save without writing anything, so SavedAreaId stays 0.
    if (_sample)
    {
      SetStatus(Strings.Get("Canvass_Saved"));
      return;
    }

    string formed = CanvassBoundary.FormatCorners(place.Corners);
    // The corners are formatted into one string for storage; a returned id of 0 or below is
    // treated as a failed save.
    int id = CanvassDatabase.Instance.SaveArea(0, place.Label, formed);
    if (id <= 0)
    {
      SetStatus(Strings.Get("Census_AreaNotSaved"));
      return;
    }
    SavedAreaId = id;
    SetStatus(string.Format(CultureInfo.CurrentCulture, Strings.Get("Census_AreaSaved"), place.Label));
  }

  private void PrintAges()
  {
    // The report covers every listed place, not only the selected one; an empty byte array means
    // it could not be built.
    byte[] pdf = CensusAgeReportPdf.Build(ChurchTenantService.Instance.ChurchNameOrDefault, _places);
    if (pdf.Length == 0)
    {
      SetStatus(Strings.Get("Canvass_LoadFailed"));
      return;
    }
    SundaySchoolPrint.Offer(this, pdf, Strings.Get("Census_AgeReport"), "neighborhood-ages.pdf");
  }

  private void SaveKey()
  {
    // Sample mode never saves the key, so the real stored key is left alone.
    if (_sample) return;
    SetStatus(CensusKeyStore.Save(_key.Text) ? Strings.Get("Census_KeySaved")
        : Strings.Get("Census_KeyNotSaved"));
  }

  /// <summary>
  /// Null text becomes empty. Old links are cleared on every call, and the sign-up text is matched
  /// ignoring case wherever it appears, so any message can carry the link.
  /// </summary>
  private void SetStatus(string text)
  {
    _status.Text = text ?? string.Empty;
    _status.Links.Clear();
    int at = _status.Text.IndexOf(KeySignupText, StringComparison.OrdinalIgnoreCase);
    if (at >= 0)
    {
      _status.Links.Add(at, KeySignupText.Length, "https://api.census.gov/data/key_signup.html");
      LorleVelToolTips.Set(_status, "Census_KeyLink_ToolTip", isKeyText: true);
    }
    else
    {
      LorleVelToolTips.Set(_status, "Census_Status_ToolTip", isKeyText: true);
    }
  }

  private void OpenLink(string? url)
  {
    // Ignores any link data other than the sign-up address.
    if (!string.Equals(url, "https://api.census.gov/data/key_signup.html", StringComparison.Ordinal))
    {
      return;
    }
    CensusKeyStore.OpenSignupPage();
  }

  /// <summary>
  /// Three fixed block groups that share one four-corner square, so Make is enabled for each of
  /// them.
  /// </summary>
  private static List<CensusNeighborhood> Sample()
  {
    List<CanvassCorner> corners = new()
    {
      new CanvassCorner(34.10, -83.70), new CanvassCorner(34.10, -83.69),
      new CanvassCorner(34.11, -83.69), new CanvassCorner(34.11, -83.70)
    };
    return new List<CensusNeighborhood>
    {
      new()
      {
        GeoId = "131570101001", Tract = "010100", BlockGroup = "1", Corners = corners,
        Miles = 0.4, Homes = 512, Visited = 37, People = 1310,
        Ages = new[] { 80, 90, 95, 60, 270, 520, 195 }
      },
      new()
      {
        GeoId = "131570101002", Tract = "010100", BlockGroup = "2", Corners = corners,
        Miles = 0.9, Homes = 430, Visited = 12, People = 1100,
        Ages = new[] { 60, 70, 75, 50, 240, 430, 175 }
      },
      new()
      {
        GeoId = "131570102001", Tract = "010200", BlockGroup = "1", Corners = corners,
        Miles = 1.3, Homes = 610, Visited = 0, People = 1580,
        Ages = new[] { 95, 100, 110, 70, 330, 620, 255 }
      }
    };
  }

  private static Label Caption(string name, string text)
  {
    return new Label { Name = name, Text = text, AutoSize = true,
      Margin = new Padding(8, 14, 4, 0) };
  }

  // Gives the ages room: the middle splitter is placed so the ages get a clear width.
  private static void FitAgePanel(SplitContainer split)
  {
    // Gives the ages panel 35% of the usable width but at least 370. At 1000 usable, wanted is
    // max(370, 350) = 370 and distance is 630. At 400 usable, distance becomes 120 and 120 + 370
    // exceeds 400, so nothing changes. Minimum sizes are set only after that check passes.
    int usable = split.ClientSize.Width - split.SplitterWidth;
    if (usable <= 0) return;
    int wanted = Math.Max(AgePanelMinWidth, (int)(usable * 0.35));
    int distance = Math.Max(120, usable - wanted);
    if (distance + AgePanelMinWidth > usable) return;
    split.Panel1MinSize = 120;
    split.Panel2MinSize = AgePanelMinWidth;
    split.SplitterDistance = distance;
  }

  private void FitAgeColumns()
  {
    // The age column takes whatever the two number columns leave, but at least 120: a 400 wide
    // list gives 400-100-100 = 200.
    if (_ages.Columns.Count < 3) return;
    int number = _ages.Columns[1].Width;
    int share = _ages.Columns[2].Width;
    int age = _ages.ClientSize.Width - number - share;
    _ages.Columns[0].Width = Math.Max(120, age);
  }

  // Pills are sized from the text, so nothing is ever clipped at any font size.
  private static void FitPill(RockPillButton button, int minWidth)
  {
    // Width is the measured text plus 56 for padding, never below minWidth; height is fixed at 48.
    Size text = TextRenderer.MeasureText(button.Text ?? string.Empty, button.Font);
    button.AutoSize = false;
    button.Size = new Size(Math.Max(minWidth, text.Width + 56), 48);
    button.Margin = new Padding(4, 4, 8, 4);
  }

  /// <summary>
  /// Shared styling for every pill; the click handler and tooltip key are attached here.
  /// </summary>
  private static RockPillButton Pill(string name, string text, string tip,
      EventHandler click)
  {
    RockPillButton button = new()
    {
      Name = name,
      Text = text,
      CenterText = true,
      IsLight = true,
      Font = new Font("Segoe UI Semibold", 14f),
      MinimumSize = new Size(48, 40)
    };
    button.Click += click;
    LorleVelToolTips.Set(button, tip);
    return button;
  }
}
