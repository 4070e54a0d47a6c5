/*
 * Builds the worship planner's type tiles, caption-and-box pairs, the generated-deck tools and the
 * whole More tab. BuildMore first moves the type name box, the type detail box and the save-types
 * button from the palette onto the More tab. It then adds the deck and hymnal tools, the service,
 * sharing, build, presentation, folder, toggle, automatic-build and video-upload controls. Most
 * are wired to save when the user leaves the box or changes the choice. Several controls get
 * placeholder coordinates such as 0,0 or 8,8, so their final place is not set here.
 * FillPresentation refills the presentation list while _fillingPresentation is true, because its
 * change handler is already attached.
 */
using PrineZo.UI;
using LorleVel.HostedDb;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        // One tile for a kind.
        private void AddTypeTile( Panel palette, string kind, string textKey, string tipKey, int x, int y )
        {
            // The name is built from the kind, so each tile can be found on the palette by its
            // kind, and the lambda captures kind, so each tile calls ChooseType with its own
            // value.
            RockPillButton tile = AddButton( palette, "ButtonType" + kind, textKey, tipKey,
                ( _, __ ) => ChooseType( kind ), x, y, 360, false );

            // Height and alignment are set after AddButton returns, so they replace whatever
            // AddButton gave the tile.
            tile.Height = 44;
            tile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }

        // A caption and a box under it.
        private static void PlaceDetail( Panel parent, string caption, Control box, int x, int y, int width )
        {
            // The caption sits at (x, y) and the box 20 pixels below it with a fixed height of 28.
            // For example, y = 100 puts the label at 100 and the box from 120 to 148.
            parent.Controls.Add( new Label
            {
                Text = caption,
                Location = new Point( x, y ),
                AutoSize = true,
                ForeColor = System.Drawing.Color.FromArgb( 17, 17, 17 )
            } );

            // Any location or size the box already had is overwritten, so callers only choose the
            // width.
            box.Location = new Point( x, y + 20 );
            box.Size = new Size( width, 28 );
            parent.Controls.Add( box );
        }

        // The generated decks list and its buttons.
        private void AddGeneratedDeckTools( Panel more )
        {
            // Controls get names so they can be found later through a Controls[name] lookup, the
            // way BuildMore finds ButtonSaveTypes.
            Label label = new Label
            {
                Name = "LabelGeneratedDecks",
                Text = Strings.Get( "Worship_GeneratedDecks" ),
                AutoSize = true,
                ForeColor = System.Drawing.Color.Black,
                BackColor = RockTheme.Page
            };
            LorleVelToolTips.Set( label, "Worship_GeneratedDecks_ToolTip" );
            more.Controls.Add( label );

            // IntegralHeight false lets the list take any height instead of snapping to a whole
            // number of rows.
            ListBox list = new ListBox
            {
                Name = "ListGeneratedDecks",
                Font = new System.Drawing.Font( "Segoe UI", 11f ),
                IntegralHeight = false
            };
            LorleVelToolTips.Set( list, "Worship_ListGeneratedDecks_ToolTip" );
            more.Controls.Add( list );

            // All five deck and template buttons are created at 0,0, so only their widths are
            // fixed here. Add and save-template use the save paint, edit and customize use the
            // view paint, and remove uses the danger paint.
            PaintSave( AddButton( more, "ButtonDeckAdd",
                "Worship_DeckAdd", "Worship_DeckAdd_ToolTip",
                ( _, __ ) => AddGeneratedDeck(), 0, 0, 120, false ) );
            PaintView( AddButton( more, "ButtonDeckEdit",
                "Worship_DeckEdit", "Worship_DeckEdit_ToolTip",
                ( _, __ ) => EditGeneratedDeck(), 0, 0, 120, false ) );
            RockPillButton remove = AddButton( more, "ButtonDeckRemove",
                "Worship_DeckRemove", "Worship_DeckRemove_ToolTip",
                ( _, __ ) => RemoveGeneratedDeck(), 0, 0, 140, false );
            PaintDanger( remove );

            PaintView( AddButton( more, "ButtonCustomizeKinds",
                "Worship_CustomizeKinds", "Worship_CustomizeKinds_ToolTip",
                ( _, __ ) => CustomizeKinds(), 0, 0, 200, false ) );
            PaintSave( AddButton( more, "ButtonSaveTemplate",
                "Worship_SaveTemplate", "Worship_SaveTemplate_ToolTip",
                ( _, __ ) => SaveServiceTemplate(), 0, 0, 220, false ) );

            // The list is filled once here, after it has been added to the panel.
            FillGeneratedDeckList();
        }

        // The More tab.
        private void BuildMore( Panel more )
        {
            // The type name and detail boxes move to this tab.
            if( _typeName != null )
                _typeName.Parent = more;
            // Setting Parent takes each control out of the palette and puts it on the More tab.
            // The null checks let the tab be built even if either box was never created.
            if( _typeEdit != null )
                _typeEdit.Parent = more;
            // If _palette is null or has no control with that name, the pattern match fails and
            // the button stays where it is.
            if( _palette?.Controls[ "ButtonSaveTypes" ] is Control saveTypes )
                saveTypes.Parent = more;

            // Both labels start at 8,8 and will overlap unless something else moves them.
            AddLabel( more, Strings.Get( "Worship_TypeName" ), 8, 8, "LabelTypeName" );
            AddLabel( more, Strings.Get( "Worship_TypeDetail" ), 8, 8, "LabelTypeDetail" );

            AddGeneratedDeckTools( more );
            AddHymnalPlanTools( more );

            // Refresh the deck status.
            AddButton( more, "ButtonRefreshDecks",
                "Worship_RefreshDecks", "Worship_RefreshDecks_ToolTip",
                ( _, __ ) => RefreshDeckStatus( "manual" ), 8, 8, 120, true );

            // Save and forget this service.
            AddButton( more, "ButtonAddService",
                "Worship_AddService", "Worship_ButtonAddService_ToolTip",
                ( _, __ ) => RememberService(), 8, 360, 160, false );
            // Red styling needs two assignments: IsLight is cleared and IsDanger is set.
            RockPillButton remove = AddButton( more, "ButtonRemoveService",
                "Worship_RemoveService", "Worship_ButtonRemoveService_ToolTip",
                ( _, __ ) => ForgetService(), 176, 360, 180, false );

            remove.IsLight = false;
            remove.IsDanger = true;

            // Remove completely takes the dated plan off the hub; this is
            // the destructive path.
            RockPillButton deletePlan = AddButton( more, "ButtonDeletePlan",
                "Worship_DeletePlan", "Worship_DeletePlan_ToolTip",
                ( _, __ ) => DeletePlanClicked(), 364, 360, 160, false );

            // Delete-plan gets the same red styling but starts disabled, and nothing in this
            // method enables it.
            deletePlan.IsLight = false;
            deletePlan.IsDanger = true;
            deletePlan.Enabled = false;

            // Start, copy, print, email, share.
            AddButton( more, "ButtonStartBlank",
                "Worship_StartBlank", "Worship_ButtonStartBlank_ToolTip",
                ( _, __ ) => StartBlank(), 8, 8, 230, false );
            // The three start buttons share y = 8, and each x is the previous x plus its width
            // plus 8: 8 + 230 + 8 = 246, and 246 + 340 + 8 = 594.
            AddButton( more, "ButtonStartTemplate",
                "Worship_StartTemplate", "Worship_ButtonStartTemplate_ToolTip",
                ( _, __ ) => StartTemplate(), 246, 8, 340, false );
            AddButton( more, "ButtonCopyLast",
                "Worship_CopyLast", "Worship_ButtonCopyLast_ToolTip",
                ( _, __ ) => CopyLast(), 594, 8, 250, false );

            // The print row is at y = 56. Its labels sit at y = 66, lower than the boxes at y =
            // 60.
            AddButton( more, "ButtonPrint",
                "Worship_Print", "Worship_ButtonPrint_ToolTip",
                ( _, __ ) => PrintPlan(), 8, 56, 160, false );
            AddLabel( more, Strings.Get( "Worship_EmailAddress" ), 176, 66, "LabelEmail" );
            // _email, _share, _easyLibrary, _library, _output, _buildDay, _buildTime and _notify
            // are used without null checks here, so each must already hold a control before
            // BuildMore runs.
            _email.Name = "TextEmail";
            _email.AccessibleName = Strings.Get( "Worship_EmailAddress" );
            _email.Location = new Point( 300, 60 );
            _email.Size = new Size( 200, 32 );
            // The address is saved when focus leaves the box, not on every keystroke.
            _email.Leave += ( _, __ ) => SavePlanEmail();
            more.Controls.Add( _email );
            AddButton( more, "ButtonEmail",
                "Worship_Email", "Worship_ButtonEmail_ToolTip",
                ( _, __ ) => EmailPlan(), 508, 56, 190, false );

            AddLabel( more, Strings.Get( "Worship_ShareWith" ), 708, 66, "LabelShare" );
            _share.Name = "ComboShare";
            _share.Location = new Point( 800, 60 );
            _share.Size = new Size( 180, 32 );
            // DropDownList means only listed entries can be chosen, and every index change calls
            // SaveShare at once.
            _share.DropDownStyle = ComboBoxStyle.DropDownList;
            _share.SelectedIndexChanged += ( _, __ ) => SaveShare();
            more.Controls.Add( _share );
            AddButton( more, "ButtonShare",
                "Worship_Share", "Worship_ButtonShare_ToolTip",
                ( _, __ ) => SharePlan(), 990, 56, 240, false );

            // Build and send.
            _buildPro = AddButton( more, "ButtonBuildPro",
                "Worship_BuildPro", "Worship_ButtonBuildPro_ToolTip",
                ( _, __ ) => BuildPro(), 8, 108, 250, false );
            // The Pro build button is painted and then hidden. The field keeps a handle to it.
            PaintUpload( _buildPro );
            _buildPro.Visible = false;
            AddButton( more, "ButtonBuildEasy",
                "Worship_BuildEasy", "Worship_ButtonBuildEasy_ToolTip",
                ( _, __ ) => BuildEasy(), 266, 108, 280, true );

            _alsoSend = new CheckBox
            {
                Name = "CheckAlsoSend",
                Text = Strings.Get( "Worship_AlsoSend" ),
                AutoSize = true,
                ForeColor = System.Drawing.Color.Black,
                BackColor = RockTheme.Page
            };
            LorleVelToolTips.Set( _alsoSend, "Worship_AlsoSend_ToolTip" );
            // Any exception while loading settings leaves the box unticked, so a settings failure
            // does not stop the tab from being built.
            try
            {
                // The saved value is set before CheckedChanged is hooked, so loading it does not
                // call RememberAlsoSend.
                _alsoSend.Checked = PresentationPcFile.LoadSettings( null ).AlsoSend;
            }
            catch( Exception )
            {
                _alsoSend.Checked = false;
            }
            _alsoSend.CheckedChanged += ( _, __ ) => RememberAlsoSend();
            more.Controls.Add( _alsoSend );

            _sendPresentation = AddButton( more, "ButtonSendPresentation",
                "Worship_SendPresentation", "Worship_SendPresentation_ToolTip",
                ( _, __ ) => SendPresentationNow(), 8, 160, 280, false );
            PaintUpload( _sendPresentation );

            // Local or packaged Pro method, from the saved settings.
            _proMethod = new ComboBox
            {
                Name = "ComboProMethod",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new System.Drawing.Font( "Segoe UI", 12f )
            };
            LorleVelToolTips.Set( _proMethod, "Worship_ProMethod_ToolTip" );
            // Item order matters: index 0 is the local method and index 1 is the packaged one, and
            // the selection below relies on that.
            _proMethod.Items.Add( Strings.Get( "PresPc_MethodLocal" ) );
            _proMethod.Items.Add( Strings.Get( "PresPc_MethodPro" ) );
            // Index 1 is chosen only when the canonical form of the saved method equals
            // "PackagedPro"; any other value selects 0. The handler is attached afterwards, so
            // this first selection is not saved back.
            _proMethod.SelectedIndex =
                PresentationProMethod.Canonical( PresentationPcFile.LoadSettings( null ).BuildProMethod ) == "PackagedPro" ? 1 : 0;
            // Changing the method and ticking also-send both call RememberAlsoSend.
            _proMethod.SelectedIndexChanged += ( _, __ ) => RememberAlsoSend();
            more.Controls.Add( _proMethod );

            // Church name and email live with the package they affect.
            AddLabel( more, Strings.Get( "PresPc_ChurchName" ), 8, 160, "LabelPackageChurch" );
            _packageChurch = new TextBox
            {
                Name = "TextPackageChurch",
                Font = new System.Drawing.Font( "Segoe UI", 12f ),
                AccessibleName = Strings.Get( "PresPc_ChurchName" )
            };
            LorleVelToolTips.Set( _packageChurch, "PresPc_ChurchName_ToolTip" );
            // Church name and email are each saved when focus leaves their box.
            _packageChurch.Leave += ( _, __ ) => SavePackageChurch();
            more.Controls.Add( _packageChurch );

            AddLabel( more, Strings.Get( "PresPc_Email" ), 8, 160, "LabelPackageEmail" );
            _packageEmail = new TextBox
            {
                Name = "TextPackageEmail",
                Font = new System.Drawing.Font( "Segoe UI", 12f ),
                AccessibleName = Strings.Get( "PresPc_Email" )
            };
            LorleVelToolTips.Set( _packageEmail, "PresPc_Email_ToolTip" );
            _packageEmail.Leave += ( _, __ ) => SavePackageEmail();
            more.Controls.Add( _packageEmail );

            RockPillButton signup = AddButton( more, "ButtonPackagesOnly",
                "PresPc_PackagesOnly", "PresPc_PackagesOnly_ToolTip",
                ( _, __ ) => SignupPackagesFromPlanner(), 8, 200, 280, false );
            PaintUpload( signup );

            // Songs and CCLI. Lyric lookup is the high-contrast action.
            AddButton( more, "ButtonSongs",
                "Worship_OpenSongs", "Worship_ButtonSongs_ToolTip",
                ( _, __ ) => OpenSongs(), 554, 108, 210, false );
            AddButton( more, "ButtonCcli",
                "Worship_OpenCcli", "Worship_ButtonCcli_ToolTip",
                ( _, __ ) => OpenCcli(), 772, 108, 210, false );
            RockPillButton lyrics = AddButton( more, "ButtonFetchLyrics",
                "Worship_FetchLyrics", "Worship_FetchLyrics_ToolTip",
                ( _, __ ) => FetchLyricsForService(), 990, 108, 280, false );
            // All three style flags are cleared, and white text on the ViewBlue face is set
            // explicitly, so no leftover pill style changes this button's look.
            lyrics.IsPrimary = false;
            lyrics.IsLight = false;
            lyrics.IsDanger = false;
            lyrics.ForeColor = System.Drawing.Color.White;
            lyrics.SetChromeFace( WorshipViewerChromeLayout.ViewBlue );

            // Easy Schedule against Rock.
            _buildSchedule = AddButton( more, "ButtonBuildEasySchedule",
                "Worship_BuildEasySchedule", "Worship_ButtonBuildEasySchedule_ToolTip",
                ( _, __ ) => BuildEasySchedule(), 8, 156, 420, true );

            // Presentation software
            AddLabel( more, Strings.Get( "LiveStream_LabelPresentationSoftware_Text" ), 8, 108, "LabelPresentation" );
            // Unlike most controls on this tab, this combo gets its size and location here.
            _presentation = new ComboBox
            {
                Name = "ComboPresentation",
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new System.Drawing.Font( "Segoe UI", 12f ),
                Size = new Size( 280, 32 ),
                Location = new Point( 280, 104 )
            };
            LorleVelToolTips.Set( _presentation, "LiveStream_ComboBoxPresentationSoftware_ToolTip" );
            // The handler is attached before FillPresentation runs, so the refill's own clearing
            // and selecting raise SelectedIndexChanged while _fillingPresentation is true.
            _presentation.SelectedIndexChanged += PresentationPicked;
            more.Controls.Add( _presentation );

            // One-off reminder about the PC step.
            Label present = new Label
            {
                Name = "LabelLorleVelPresent",
                AutoSize = false,
                Font = new System.Drawing.Font( "Segoe UI", 12f ),
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.FromArgb( 255, 210, 63 ),
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
                Text = Strings.Get( "Worship_LorleVelPresentNote" ),
                Padding = new Padding( 8, 4, 8, 4 )
            };
            more.Controls.Add( present );

            // The list is rebuilt from the saved setting, and again when
            // that setting changes.
            FillPresentation();
            // The handler is attached to a static event, so the source holds a reference to this
            // form.
            PresentationSoftware.Changed += OnPresentationChanged;

            // Easy Worship folder or ppt.exe
            AddLabel( more, Strings.Get( "Worship_EasyLibrary" ), 8, 204, "LabelEasyLibrary" );
            // The Easy Worship path is saved when focus leaves the box.
            _easyLibrary.Name = "TextEasyLibrary";
            _easyLibrary.Location = new Point( 8, 232 );
            _easyLibrary.Size = new Size( 520, 32 );
            _easyLibrary.Leave += ( _, __ ) => SaveEasyLibrary();
            more.Controls.Add( _easyLibrary );
            AddButton( more, "ButtonEasyLibrary",
                "Worship_BrowseEasyLibrary", "Worship_ButtonEasyLibrary_ToolTip",
                ( _, __ ) => BrowseEasyLibrary(), 540, 228, 200, false );

            AddLabel( more, Strings.Get( "Worship_LibraryFolder" ), 8, 276, "LabelLibrary" );
            _library.Name = "TextLibraryFolder";
            _library.Location = new Point( 250, 270 );
            _library.Size = new Size( 520, 32 );
            _library.Leave += ( _, __ ) => LibraryFolderLeft();
            // Leaving the library box calls LibraryFolderLeft, while every text change, typed or
            // set in code, refreshes the tip.
            _library.TextChanged += ( _, __ ) => RefreshLibraryTip();
            more.Controls.Add( _library );
            AddButton( more, "ButtonBrowseLibrary",
                "Worship_BrowseOutput", "Worship_BrowseLibrary_ToolTip",
                ( _, __ ) => BrowseLibraryFolder(), 780, 156, 160, false );

            // The common configuration save sits beside its two path fields.
            RockPillButton saveFolder = AddButton( more, "ButtonSaveFolder",
                "Worship_SaveFolder", "Worship_ButtonSaveFolder_ToolTip",
                ( _, __ ) => SaveFolder(), 950, 156, 280, false );
            // The folder save button uses the same save paint as the deck tools.
            PaintSave( saveFolder );

            AddLabel( more, Strings.Get( "Worship_OutputFolder" ), 8, 214, "LabelOutput" );
            _output.Name = "TextOutputFolder";
            _output.Location = new Point( 250, 208 );
            _output.Size = new Size( 520, 32 );
            // The output folder is saved when focus leaves the box, like the other path fields.
            _output.Leave += ( _, __ ) => SaveOutputFolder();
            more.Controls.Add( _output );
            LorleVelToolTips.Set( _output, "Worship_TextOutputFolder_ToolTip" );
            AddButton( more, "ButtonBrowseOutput",
                "Worship_BrowseOutput", "Worship_BrowseOutput_ToolTip",
                ( _, __ ) => BrowseOutputFolder(), 780, 204, 160, false );

            // The four toggles share y = 318 and step 312 across (8, 320, 632, 944), which is a
            // 300-wide toggle plus a 12-pixel gap. The last one is 280 wide.
            _done = WorshipChrome.Toggle( "ToggleDone", Strings.Get( "Worship_Done" ), new Point( 8, 318 ) );
            _copies = WorshipChrome.Toggle( "ToggleCopies", Strings.Get( "Worship_Copies" ), new Point( 320, 318 ) );
            _streaming = WorshipChrome.Toggle( "ToggleStreaming", Strings.Get( "Worship_Streaming" ), new Point( 632, 318 ) );
            _other = WorshipChrome.Toggle( "ToggleOther", Strings.Get( "Worship_Other" ), new Point( 944, 318 ) );
            _done.Size = new Size( 300, 48 );
            _copies.Size = new Size( 300, 48 );
            _streaming.Size = new Size( 300, 48 );
            _other.Size = new Size( 280, 48 );
            more.Controls.Add( _done );
            more.Controls.Add( _copies );
            more.Controls.Add( _streaming );
            more.Controls.Add( _other );

            // Automatic build: on/off, day and time.
            _saturday = WorshipChrome.Toggle( "ToggleSaturday",
                Strings.Get( "Worship_AutoBuild" ).Replace( "{0}", string.Empty ).Trim(),
                new Point( 8, 378 ) );
            _saturday.Size = new Size( 360, 48 );
            // The toggle, the day list and the time box all call SaveBuildClock, so a change to
            // any one of them goes through the same save.
            _saturday.CheckedChanged += ( _, __ ) => SaveBuildClock();
            more.Controls.Add( _saturday );

            _buildDay.Name = "ComboBuildDay";
            _buildDay.Location = new Point( 380, 386 );
            _buildDay.Size = new Size( 160, 32 );
            _buildDay.DropDownStyle = ComboBoxStyle.DropDownList;
            // The day list only takes listed entries, and each new pick is saved at once.
            _buildDay.SelectedIndexChanged += ( _, __ ) => SaveBuildClock();
            more.Controls.Add( _buildDay );

            _buildTime.Name = "TextBuildTime";
            _buildTime.Location = new Point( 548, 386 );
            _buildTime.Size = new Size( 120, 32 );
            // The time is typed freely and saved only when focus leaves the box.
            _buildTime.Leave += ( _, __ ) => SaveBuildClock();
            more.Controls.Add( _buildTime );

            AddLabel( more, Strings.Get( "Worship_Notify" ), 680, 392, "LabelNotify" );

            _notify.Name = "TextNotify";
            _notify.Location = new Point( 760, 386 );
            _notify.Size = new Size( 460, 32 );
            // The notify text is saved when focus leaves the box.
            _notify.Leave += ( _, __ ) => SaveNotify();
            more.Controls.Add( _notify );

            // Video upload and its size cap.
            _uploadVideos = WorshipChrome.Toggle( "ToggleUploadVideos",
                Strings.Get( "Worship_VideoUpload" ), new Point( 8, 440 ) );
            _uploadVideos.Size = new Size( 420, 48 );
            // The upload toggle and the size cap box both call SaveVideoUpload.
            _uploadVideos.CheckedChanged += ( _, __ ) => SaveVideoUpload();
            more.Controls.Add( _uploadVideos );

            AddLabel( more, Strings.Get( "Worship_VideoCap" ), 440, 452, "LabelVideoCap" );
            _videoCap = new TextBox
            {
                Name = "TextVideoCap",
                Location = new Point( 620, 446 ),
                Size = new Size( 80, 32 )
            };
            LorleVelToolTips.Set( _videoCap, "Worship_VideoCap_ToolTip" );
            // The cap is plain text saved on leave; this method does not check what is typed.
            _videoCap.Leave += ( _, __ ) => SaveVideoUpload();
            more.Controls.Add( _videoCap );
        }

        // Fill the Presentation Software drop-down from the saved setting.
        private void FillPresentation()
        {
            // The flag stays true until the list is rebuilt and the saved choice is shown, which
            // covers every SelectedIndexChanged the refill raises.
            _fillingPresentation = true;

            // Each choice becomes a PresentationRow holding the tag and its caption, added in the
            // order PresentationSoftware.Choices gives.
            _presentation.Items.Clear();
            foreach( string tag in PresentationSoftware.Choices )
                _presentation.Items.Add( new PresentationRow( tag, PresentationCaption( tag ) ) );

            // The saved choice is selected only after all rows exist, so it can match any of them.
            ShowSavedPresentation();

            _fillingPresentation = false;
        }
    }
}
