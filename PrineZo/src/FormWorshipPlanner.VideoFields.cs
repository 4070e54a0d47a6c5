/*
 * Creates the palette's video-entry controls hidden and switches between them and the song
 * controls with ShowVideoAdd. AddVideoFields adds the link, permission, license and trim boxes,
 * the USB and live ticks, two named buttons and the recordings combo, each with Visible false.
 * ShowVideoAdd shows the video controls and hides songs, arrangements, scripture and people when
 * video is true, and does the reverse when it is false. The two buttons are kept in no field, so
 * ShowVideoAdd finds them on _palette by the names given here, and the two sets of names must
 * match.
 */
using PrineZo.UI;
using LorleVel.HostedDb;
using System.Windows.Forms;

namespace PrineZo
{
    public partial class FormWorshipPlanner : Form
    {
        // Add video fields
        private void AddVideoFields( Panel palette )
        {
            // Every control in this method starts hidden, so the palette shows no video fields
            // until ShowVideoAdd(true) runs.
            _videoLink = new TextBox
            {
                Name = "TextVideoLink",
                Location = new System.Drawing.Point( 12, 362 ),
                Size = new System.Drawing.Size( 250, 32 ),
                Visible = false,
                Font = new System.Drawing.Font( "Segoe UI", 12f )
            };
            LorleVelToolTips.Set( _videoLink, "Worship_VideoLink_ToolTip" );
            palette.Controls.Add( _videoLink );

            // The permission tick sits on the link's row, to its right at x = 270.
            _videoPermission = new CheckBox
            {
                Name = "CheckVideoPermission",
                Text = Strings.Get( "Worship_VideoPermission" ),
                Location = new System.Drawing.Point( 270, 366 ),
                AutoSize = true,
                Visible = false,
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White
            };
            LorleVelToolTips.Set( _videoPermission, "Worship_VideoPermission_ToolTip" );
            palette.Controls.Add( _videoPermission );

            _videoLicense = new TextBox
            {
                Name = "TextVideoLicense",
                Location = new System.Drawing.Point( 12, 404 ),
                Size = new System.Drawing.Size( 160, 28 ),
                Visible = false
            };
            LorleVelToolTips.Set( _videoLicense, "Worship_VideoLicense_ToolTip" );
            palette.Controls.Add( _videoLicense );

            // The two trim boxes sit next to the license box on the y = 404 row, at x = 180 and x
            // = 256.
            _videoTrimStart = new TextBox
            {
                Name = "TextVideoTrimStart",
                Location = new System.Drawing.Point( 180, 404 ),
                Size = new System.Drawing.Size( 70, 28 ),
                Visible = false
            };
            LorleVelToolTips.Set( _videoTrimStart, "Worship_VideoTrimStart_ToolTip" );
            palette.Controls.Add( _videoTrimStart );

            _videoTrimEnd = new TextBox
            {
                Name = "TextVideoTrimEnd",
                Location = new System.Drawing.Point( 256, 404 ),
                Size = new System.Drawing.Size( 70, 28 ),
                Visible = false
            };
            LorleVelToolTips.Set( _videoTrimEnd, "Worship_VideoTrimEnd_ToolTip" );
            palette.Controls.Add( _videoTrimEnd );

            // The button is held only in a local variable and is hidden straight away, so it can
            // later be reached only by its name, ButtonVideoLibrary.
            RockPillButton chooseVideo = AddButton( palette,
                "ButtonVideoLibrary", "Worship_VideoChoose", "Worship_VideoChoose_ToolTip",
                ( _, __ ) => ChooseVideoFromLibrary(), 340, 400, 150, false );
            chooseVideo.Visible = false;

            // Two independent outputs; both can be ticked.
            _videoUsb = new CheckBox
            {
                Name = "CheckVideoUsb",
                Text = Strings.Get( "Worship_VideoUsb" ),
                Location = new System.Drawing.Point( 500, 366 ),
                AutoSize = true,
                Visible = false,
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White
            };
            LorleVelToolTips.Set( _videoUsb, "Worship_VideoUsb_ToolTip" );
            palette.Controls.Add( _videoUsb );

            _videoLive = new CheckBox
            {
                Name = "CheckVideoLive",
                Text = Strings.Get( "Worship_VideoLive" ),
                Location = new System.Drawing.Point( 500, 400 ),
                AutoSize = true,
                Visible = false,
                ForeColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.White
            };
            LorleVelToolTips.Set( _videoLive, "Worship_VideoLive_ToolTip" );
            palette.Controls.Add( _videoLive );

            // Like the library button, this one is reached later only by its name, ButtonVideoMux.
            // Clicking it calls LoadMuxRecordings.
            RockPillButton chooseMux = AddButton( palette,
                "ButtonVideoMux", "Worship_VideoMux", "Worship_VideoMux_ToolTip",
                ( _, __ ) => LoadMuxRecordings(), 640, 400, 110, false );
            chooseMux.Visible = false;

            // The recordings combo sits at y = 336, above the link box at y = 362, and only listed
            // recordings can be picked.
            _videoMux = new ComboBox
            {
                Name = "ComboVideoMux",
                Location = new System.Drawing.Point( 12, 336 ),
                Size = new System.Drawing.Size( 360, 28 ),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Visible = false,
                Font = new System.Drawing.Font( "Segoe UI", 11f )
            };
            LorleVelToolTips.Set( _videoMux, "Worship_VideoMuxList_ToolTip" );
            // Each change of selection calls MuxRecordingPicked.
            _videoMux.SelectedIndexChanged += ( _, __ ) => MuxRecordingPicked();
            palette.Controls.Add( _videoMux );
        }

        // Show or hide the video fields
        private void ShowVideoAdd( bool video )
        {
            // The null checks let ShowVideoAdd run before AddVideoFields has created the fields.
            if( _videoLink != null )
                _videoLink.Visible = video;
            if( _videoPermission != null )
                _videoPermission.Visible = video;
            if( _videoLicense != null )
                _videoLicense.Visible = video;
            if( _videoTrimStart != null )
                _videoTrimStart.Visible = video;
            if( _videoTrimEnd != null )
                _videoTrimEnd.Visible = video;
            if( _videoUsb != null )
                _videoUsb.Visible = video;
            if( _videoLive != null )
                _videoLive.Visible = video;

            // The named buttons too - they are not fields, so they are found
            // on the palette by name.
            if( _palette?.Controls[ "ButtonVideoLibrary" ] is Control library )
                library.Visible = video;
            if( _palette?.Controls[ "ButtonVideoMux" ] is Control mux )
                mux.Visible = video;

            // The recordings picker is closed off the video tab.
            if( _videoMux != null && !video )
                _videoMux.Visible = false;

            // These four are used without null checks, so they must exist before any call. With
            // video true they are hidden, and with video false they are shown.
            _songs.Visible = !video;
            _arrangements.Visible = !video;
            _scripture.Visible = !video;
            _people.Visible = !video;
        }
    }
}
