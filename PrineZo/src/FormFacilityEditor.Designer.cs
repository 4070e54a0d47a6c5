using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormFacilityEditor
    {
        /// <summary>The Strings text for a key, or the English words when Strings has none.</summary>
        private static string TextOr(string key, string english)
        {
            string text = Strings.Get(key);
            return string.IsNullOrEmpty(text) || text == key ? english : text;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            this.LabelBrand = new System.Windows.Forms.Label();
            this.LabelPageTitle = new System.Windows.Forms.Label();
            this.PanelBody = new System.Windows.Forms.Panel();
            this.RockBottomBar = new PrineZo.UI.RockBottomBar();
            this.LabelEditorTitle = new System.Windows.Forms.Label();
            this.ListBoxFacilities = new System.Windows.Forms.ListBox();
            this.ButtonNewFacility = new PrineZo.UI.RockPillButton();
            this.ButtonSaveFacility = new PrineZo.UI.RockPillButton();
            this.ButtonDeleteFacility = new PrineZo.UI.RockPillButton();
            this.LabelFacilityName = new System.Windows.Forms.Label();
            this.TextBoxFacilityName = new System.Windows.Forms.TextBox();
            this.LabelFacilityDescription = new System.Windows.Forms.Label();
            this.TextBoxFacilityDescription = new System.Windows.Forms.TextBox();
            this.LabelFacilityLocation = new System.Windows.Forms.Label();
            this.TextBoxFacilityLocation = new System.Windows.Forms.TextBox();
            this.LabelFacilityCapacity = new System.Windows.Forms.Label();
            this.NumericFacilityCapacity = new System.Windows.Forms.NumericUpDown();
            this.LabelSetupBuffer = new System.Windows.Forms.Label();
            this.NumericSetupBuffer = new System.Windows.Forms.NumericUpDown();
            this.LabelTeardownBuffer = new System.Windows.Forms.Label();
            this.NumericTeardownBuffer = new System.Windows.Forms.NumericUpDown();
            this.CheckBoxFacilityReservable = new System.Windows.Forms.CheckBox();
            this.CheckBoxFacilityActive = new System.Windows.Forms.CheckBox();
            this.LabelCampusMap = new System.Windows.Forms.Label();
            this.ButtonCampusMapPicture = new PrineZo.UI.RockPillButton();
            this.ButtonPlaceOnCampusMap = new PrineZo.UI.RockPillButton();
            this.LabelPlaceHint = new System.Windows.Forms.Label();
            this.LabelRooms = new System.Windows.Forms.Label();
            this.ListBoxRooms = new System.Windows.Forms.ListBox();
            this.LabelRoomName = new System.Windows.Forms.Label();
            this.TextBoxRoomName = new System.Windows.Forms.TextBox();
            this.LabelRoomNumber = new System.Windows.Forms.Label();
            this.TextBoxRoomNumber = new System.Windows.Forms.TextBox();
            this.LabelRoomCapacity = new System.Windows.Forms.Label();
            this.NumericRoomCapacity = new System.Windows.Forms.NumericUpDown();
            this.CheckBoxRoomReservable = new System.Windows.Forms.CheckBox();
            this.CheckBoxRoomActive = new System.Windows.Forms.CheckBox();
            this.ButtonNewRoom = new PrineZo.UI.RockPillButton();
            this.ButtonSaveRoom = new PrineZo.UI.RockPillButton();
            this.ButtonDeleteRoom = new PrineZo.UI.RockPillButton();
            this.LabelFloorPlan = new System.Windows.Forms.Label();
            this.ComboFloorPlan = new System.Windows.Forms.ComboBox();
            this.ButtonPlaceRoom = new PrineZo.UI.RockPillButton();
            this.TextBoxFloorName = new System.Windows.Forms.TextBox();
            this.ButtonAddFloorPlan = new PrineZo.UI.RockPillButton();
            this.LabelFloorCount = new System.Windows.Forms.Label();
            this.NumericFloorCount = new System.Windows.Forms.NumericUpDown();
            this.CheckBoxBasement = new System.Windows.Forms.CheckBox();
            this.ButtonRenameFloorPlan = new PrineZo.UI.RockPillButton();
            this.ButtonReplaceFloorPlan = new PrineZo.UI.RockPillButton();
            this.ButtonDeleteFloorPlan = new PrineZo.UI.RockPillButton();
            this.LabelCalendarId = new System.Windows.Forms.Label();
            this.TextBoxCalendarId = new System.Windows.Forms.TextBox();
            this.ButtonSaveCalendarIds = new PrineZo.UI.RockPillButton();
            this.LabelPublicCalendarId = new System.Windows.Forms.Label();
            this.TextBoxPublicCalendarId = new System.Windows.Forms.TextBox();
            this.ButtonAuthorizeGoogle = new PrineZo.UI.RockPillButton();
            this.ButtonSignOutGoogle = new PrineZo.UI.RockPillButton();
            this.ButtonFacilityEditorHelp = new PrineZo.UI.RockPillButton();
            this.ButtonClose = new PrineZo.UI.RockPillButton();
            this.RockHeaderBar.SuspendLayout();
            this.PanelBody.SuspendLayout();
            this.RockBottomBar.SuspendLayout();
            this.SuspendLayout();
            //
            // RockHeaderBar
            //
            this.RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockHeaderBar.Controls.Add(this.LabelBrand);
            this.RockHeaderBar.Controls.Add(this.LabelPageTitle);
            this.RockHeaderBar.Dock = DockStyle.Top;
            this.RockHeaderBar.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            this.RockHeaderBar.Name = "RockHeaderBar";
            this.RockHeaderBar.Size = new Size(1140, 64);
            this.RockHeaderBar.TabIndex = 0;
            this.LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelBrand.Location = new Point(20, 16);
            this.LabelBrand.Name = "LabelBrand";
            this.LabelBrand.Size = new Size(220, 32);
            this.LabelBrand.Text = Strings.Get("FacilityEditor_LabelBrand_Text");
            this.LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            this.LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelPageTitle.Location = new Point(250, 14);
            this.LabelPageTitle.Name = "LabelPageTitle";
            this.LabelPageTitle.Size = new Size(870, 36);
            this.LabelPageTitle.Text = Strings.Get("FacilityEditor_LabelPageTitle_Text");
            this.LabelPageTitle.TextAlign = ContentAlignment.MiddleCenter;
            //
            // PanelBody
            //
            this.PanelBody.AutoScroll = true;
            this.PanelBody.BackColor = PrineZo.UI.RockTheme.Page;
            this.PanelBody.Dock = DockStyle.Fill;
            this.PanelBody.Name = "PanelBody";
            this.PanelBody.TabIndex = 1;
            //
            // RockBottomBar
            //
            this.RockBottomBar.BackColor = PrineZo.UI.RockTheme.Header;
            this.RockBottomBar.Dock = DockStyle.Bottom;
            this.RockBottomBar.Name = "RockBottomBar";
            this.RockBottomBar.Size = new Size(1140, 72);
            this.RockBottomBar.TabIndex = 2;
            //
            // LabelEditorTitle
            //
            this.PanelBody.Controls.Add(this.LabelEditorTitle);
            this.LabelEditorTitle.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelEditorTitle.Location = new Point(16, 12);
            this.LabelEditorTitle.Name = "LabelEditorTitle";
            this.LabelEditorTitle.Size = new Size(300, 28);
            this.LabelEditorTitle.Text = Strings.Get("FacilityEditor_LabelEditorTitle_Text");
            //
            // ListBoxFacilities
            //
            this.PanelBody.Controls.Add(this.ListBoxFacilities);
            this.ListBoxFacilities.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ListBoxFacilities.Location = new Point(16, 44);
            this.ListBoxFacilities.Name = "ListBoxFacilities";
            this.ListBoxFacilities.Size = new Size(300, 400);
            this.ListBoxFacilities.TabIndex = 0;
            this.ListBoxFacilities.IntegralHeight = false;
            this.ListBoxFacilities.SelectedIndexChanged += new System.EventHandler(this.ListBoxFacilities_SelectedIndexChanged);
            //
            // ButtonNewFacility
            //
            this.PanelBody.Controls.Add(this.ButtonNewFacility);
            this.ButtonNewFacility.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonNewFacility.Location = new Point(16, 452);
            this.ButtonNewFacility.Name = "ButtonNewFacility";
            this.ButtonNewFacility.Size = new Size(96, 44);
            this.ButtonNewFacility.TabIndex = 1;
            this.ButtonNewFacility.Text = TextOr("FacilityEditor_ButtonNewFacility_Text", "New");
            this.ButtonNewFacility.Click += new System.EventHandler(this.ButtonNewFacility_Click);
            //
            // ButtonSaveFacility
            //
            this.PanelBody.Controls.Add(this.ButtonSaveFacility);
            this.ButtonSaveFacility.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonSaveFacility.Location = new Point(118, 452);
            this.ButtonSaveFacility.Name = "ButtonSaveFacility";
            this.ButtonSaveFacility.Size = new Size(96, 44);
            this.ButtonSaveFacility.TabIndex = 2;
            this.ButtonSaveFacility.Text = TextOr("FacilityEditor_ButtonSaveFacility_Text", "Save");
            this.ButtonSaveFacility.Click += new System.EventHandler(this.ButtonSaveFacility_Click);
            //
            // ButtonDeleteFacility
            //
            this.PanelBody.Controls.Add(this.ButtonDeleteFacility);
            this.ButtonDeleteFacility.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonDeleteFacility.Location = new Point(220, 452);
            this.ButtonDeleteFacility.Name = "ButtonDeleteFacility";
            this.ButtonDeleteFacility.Size = new Size(96, 44);
            this.ButtonDeleteFacility.TabIndex = 3;
            this.ButtonDeleteFacility.Text = TextOr("FacilityEditor_ButtonDeleteFacility_Text", "Delete");
            this.ButtonDeleteFacility.Click += new System.EventHandler(this.ButtonDeleteFacility_Click);
            //
            // LabelFacilityName
            //
            this.PanelBody.Controls.Add(this.LabelFacilityName);
            this.LabelFacilityName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFacilityName.Location = new Point(336, 14);
            this.LabelFacilityName.Name = "LabelFacilityName";
            this.LabelFacilityName.Size = new Size(160, 28);
            this.LabelFacilityName.Text = TextOr("FacilityEditor_LabelFacilityName_Text", "Name");
            //
            // TextBoxFacilityName
            //
            this.PanelBody.Controls.Add(this.TextBoxFacilityName);
            this.TextBoxFacilityName.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxFacilityName.Location = new Point(500, 12);
            this.TextBoxFacilityName.Name = "TextBoxFacilityName";
            this.TextBoxFacilityName.Size = new Size(300, 30);
            this.TextBoxFacilityName.TabIndex = 4;
            //
            // LabelFacilityDescription
            //
            this.PanelBody.Controls.Add(this.LabelFacilityDescription);
            this.LabelFacilityDescription.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFacilityDescription.Location = new Point(336, 54);
            this.LabelFacilityDescription.Name = "LabelFacilityDescription";
            this.LabelFacilityDescription.Size = new Size(160, 28);
            this.LabelFacilityDescription.Text = TextOr("FacilityEditor_LabelFacilityDescription_Text", "Description");
            //
            // TextBoxFacilityDescription
            //
            this.PanelBody.Controls.Add(this.TextBoxFacilityDescription);
            this.TextBoxFacilityDescription.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxFacilityDescription.Location = new Point(500, 52);
            this.TextBoxFacilityDescription.Name = "TextBoxFacilityDescription";
            this.TextBoxFacilityDescription.Size = new Size(300, 60);
            this.TextBoxFacilityDescription.TabIndex = 5;
            this.TextBoxFacilityDescription.Multiline = true;
            //
            // LabelFacilityLocation
            //
            this.PanelBody.Controls.Add(this.LabelFacilityLocation);
            this.LabelFacilityLocation.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFacilityLocation.Location = new Point(336, 124);
            this.LabelFacilityLocation.Name = "LabelFacilityLocation";
            this.LabelFacilityLocation.Size = new Size(160, 28);
            this.LabelFacilityLocation.Text = TextOr("FacilityEditor_LabelFacilityLocation_Text", "Location");
            //
            // TextBoxFacilityLocation
            //
            this.PanelBody.Controls.Add(this.TextBoxFacilityLocation);
            this.TextBoxFacilityLocation.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxFacilityLocation.Location = new Point(500, 122);
            this.TextBoxFacilityLocation.Name = "TextBoxFacilityLocation";
            this.TextBoxFacilityLocation.Size = new Size(300, 30);
            this.TextBoxFacilityLocation.TabIndex = 6;
            //
            // LabelFacilityCapacity
            //
            this.PanelBody.Controls.Add(this.LabelFacilityCapacity);
            this.LabelFacilityCapacity.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFacilityCapacity.Location = new Point(336, 164);
            this.LabelFacilityCapacity.Name = "LabelFacilityCapacity";
            this.LabelFacilityCapacity.Size = new Size(160, 28);
            this.LabelFacilityCapacity.Text = TextOr("FacilityEditor_LabelFacilityCapacity_Text", "Capacity");
            //
            // NumericFacilityCapacity
            //
            this.PanelBody.Controls.Add(this.NumericFacilityCapacity);
            this.NumericFacilityCapacity.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.NumericFacilityCapacity.Location = new Point(500, 162);
            this.NumericFacilityCapacity.Name = "NumericFacilityCapacity";
            this.NumericFacilityCapacity.Size = new Size(300, 30);
            this.NumericFacilityCapacity.TabIndex = 7;
            this.NumericFacilityCapacity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            //
            // LabelSetupBuffer
            //
            this.PanelBody.Controls.Add(this.LabelSetupBuffer);
            this.LabelSetupBuffer.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelSetupBuffer.Location = new Point(336, 204);
            this.LabelSetupBuffer.Name = "LabelSetupBuffer";
            this.LabelSetupBuffer.Size = new Size(160, 28);
            this.LabelSetupBuffer.Text = TextOr("FacilityEditor_LabelSetupBuffer_Text", "Setup minutes");
            //
            // NumericSetupBuffer
            //
            this.PanelBody.Controls.Add(this.NumericSetupBuffer);
            this.NumericSetupBuffer.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.NumericSetupBuffer.Location = new Point(500, 202);
            this.NumericSetupBuffer.Name = "NumericSetupBuffer";
            this.NumericSetupBuffer.Size = new Size(300, 30);
            this.NumericSetupBuffer.TabIndex = 8;
            this.NumericSetupBuffer.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            //
            // LabelTeardownBuffer
            //
            this.PanelBody.Controls.Add(this.LabelTeardownBuffer);
            this.LabelTeardownBuffer.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelTeardownBuffer.Location = new Point(336, 244);
            this.LabelTeardownBuffer.Name = "LabelTeardownBuffer";
            this.LabelTeardownBuffer.Size = new Size(160, 28);
            this.LabelTeardownBuffer.Text = TextOr("FacilityEditor_LabelTeardownBuffer_Text", "Teardown minutes");
            //
            // NumericTeardownBuffer
            //
            this.PanelBody.Controls.Add(this.NumericTeardownBuffer);
            this.NumericTeardownBuffer.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.NumericTeardownBuffer.Location = new Point(500, 242);
            this.NumericTeardownBuffer.Name = "NumericTeardownBuffer";
            this.NumericTeardownBuffer.Size = new Size(300, 30);
            this.NumericTeardownBuffer.TabIndex = 9;
            this.NumericTeardownBuffer.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            //
            // CheckBoxFacilityReservable
            //
            this.PanelBody.Controls.Add(this.CheckBoxFacilityReservable);
            this.CheckBoxFacilityReservable.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.CheckBoxFacilityReservable.Location = new Point(500, 282);
            this.CheckBoxFacilityReservable.Name = "CheckBoxFacilityReservable";
            this.CheckBoxFacilityReservable.Size = new Size(150, 30);
            this.CheckBoxFacilityReservable.TabIndex = 10;
            this.CheckBoxFacilityReservable.Text = Strings.Get("FacilityEditor_CheckBoxFacilityReservable_Text");
            //
            // CheckBoxFacilityActive
            //
            this.PanelBody.Controls.Add(this.CheckBoxFacilityActive);
            this.CheckBoxFacilityActive.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.CheckBoxFacilityActive.Location = new Point(656, 282);
            this.CheckBoxFacilityActive.Name = "CheckBoxFacilityActive";
            this.CheckBoxFacilityActive.Size = new Size(144, 30);
            this.CheckBoxFacilityActive.TabIndex = 11;
            this.CheckBoxFacilityActive.Text = Strings.Get("FacilityEditor_CheckBoxFacilityActive_Text");
            //
            // LabelCampusMap
            //
            this.PanelBody.Controls.Add(this.LabelCampusMap);
            this.LabelCampusMap.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelCampusMap.Location = new Point(336, 328);
            this.LabelCampusMap.Name = "LabelCampusMap";
            this.LabelCampusMap.Size = new Size(160, 28);
            this.LabelCampusMap.Text = TextOr("FacilityEditor_LabelCampusMap_Text", "Campus map");
            //
            // ButtonCampusMapPicture
            //
            this.PanelBody.Controls.Add(this.ButtonCampusMapPicture);
            this.ButtonCampusMapPicture.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonCampusMapPicture.Location = new Point(500, 326);
            this.ButtonCampusMapPicture.Name = "ButtonCampusMapPicture";
            this.ButtonCampusMapPicture.Size = new Size(146, 44);
            this.ButtonCampusMapPicture.TabIndex = 12;
            this.ButtonCampusMapPicture.Text = TextOr("FacilityEditor_ButtonCampusMapPicture_Text", "Picture");
            this.ButtonCampusMapPicture.Click += new System.EventHandler(this.ButtonCampusMapPicture_Click);
            //
            // ButtonPlaceOnCampusMap
            //
            this.PanelBody.Controls.Add(this.ButtonPlaceOnCampusMap);
            this.ButtonPlaceOnCampusMap.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonPlaceOnCampusMap.Location = new Point(654, 326);
            this.ButtonPlaceOnCampusMap.Name = "ButtonPlaceOnCampusMap";
            this.ButtonPlaceOnCampusMap.Size = new Size(146, 44);
            this.ButtonPlaceOnCampusMap.TabIndex = 13;
            this.ButtonPlaceOnCampusMap.Text = TextOr("FacilityEditor_ButtonPlaceOnCampusMap_Text", "Place");
            this.ButtonPlaceOnCampusMap.Click += new System.EventHandler(this.ButtonPlaceOnCampusMap_Click);
            //
            // LabelPlaceHint
            //
            this.PanelBody.Controls.Add(this.LabelPlaceHint);
            this.LabelPlaceHint.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelPlaceHint.Location = new Point(336, 378);
            this.LabelPlaceHint.Name = "LabelPlaceHint";
            this.LabelPlaceHint.Size = new Size(464, 48);
            this.LabelPlaceHint.Text = TextOr("FacilityEditor_LabelPlaceHint_Text", "Place the facility on the campus map.");
            //
            // LabelRooms
            //
            this.PanelBody.Controls.Add(this.LabelRooms);
            this.LabelRooms.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelRooms.Location = new Point(820, 12);
            this.LabelRooms.Name = "LabelRooms";
            this.LabelRooms.Size = new Size(300, 28);
            this.LabelRooms.Text = Strings.Get("FacilityEditor_LabelRooms_Text");
            //
            // ListBoxRooms
            //
            this.PanelBody.Controls.Add(this.ListBoxRooms);
            this.ListBoxRooms.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ListBoxRooms.Location = new Point(820, 44);
            this.ListBoxRooms.Name = "ListBoxRooms";
            this.ListBoxRooms.Size = new Size(300, 100);
            this.ListBoxRooms.TabIndex = 14;
            this.ListBoxRooms.IntegralHeight = false;
            this.ListBoxRooms.SelectedIndexChanged += new System.EventHandler(this.ListBoxRooms_SelectedIndexChanged);
            //
            // LabelRoomName
            //
            this.PanelBody.Controls.Add(this.LabelRoomName);
            this.LabelRoomName.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelRoomName.Location = new Point(820, 154);
            this.LabelRoomName.Name = "LabelRoomName";
            this.LabelRoomName.Size = new Size(120, 28);
            this.LabelRoomName.Text = TextOr("FacilityEditor_LabelRoomName_Text", "Room");
            //
            // TextBoxRoomName
            //
            this.PanelBody.Controls.Add(this.TextBoxRoomName);
            this.TextBoxRoomName.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxRoomName.Location = new Point(944, 152);
            this.TextBoxRoomName.Name = "TextBoxRoomName";
            this.TextBoxRoomName.Size = new Size(176, 30);
            this.TextBoxRoomName.TabIndex = 15;
            //
            // LabelRoomNumber
            //
            this.PanelBody.Controls.Add(this.LabelRoomNumber);
            this.LabelRoomNumber.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelRoomNumber.Location = new Point(820, 194);
            this.LabelRoomNumber.Name = "LabelRoomNumber";
            this.LabelRoomNumber.Size = new Size(120, 28);
            this.LabelRoomNumber.Text = TextOr("FacilityEditor_LabelRoomNumber_Text", "Number");
            //
            // TextBoxRoomNumber
            //
            this.PanelBody.Controls.Add(this.TextBoxRoomNumber);
            this.TextBoxRoomNumber.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxRoomNumber.Location = new Point(944, 192);
            this.TextBoxRoomNumber.Name = "TextBoxRoomNumber";
            this.TextBoxRoomNumber.Size = new Size(176, 30);
            this.TextBoxRoomNumber.TabIndex = 16;
            //
            // LabelRoomCapacity
            //
            this.PanelBody.Controls.Add(this.LabelRoomCapacity);
            this.LabelRoomCapacity.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelRoomCapacity.Location = new Point(820, 234);
            this.LabelRoomCapacity.Name = "LabelRoomCapacity";
            this.LabelRoomCapacity.Size = new Size(120, 28);
            this.LabelRoomCapacity.Text = TextOr("FacilityEditor_LabelRoomCapacity_Text", "Capacity");
            //
            // NumericRoomCapacity
            //
            this.PanelBody.Controls.Add(this.NumericRoomCapacity);
            this.NumericRoomCapacity.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.NumericRoomCapacity.Location = new Point(944, 232);
            this.NumericRoomCapacity.Name = "NumericRoomCapacity";
            this.NumericRoomCapacity.Size = new Size(176, 30);
            this.NumericRoomCapacity.TabIndex = 17;
            this.NumericRoomCapacity.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            //
            // CheckBoxRoomReservable
            //
            this.PanelBody.Controls.Add(this.CheckBoxRoomReservable);
            this.CheckBoxRoomReservable.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.CheckBoxRoomReservable.Location = new Point(820, 272);
            this.CheckBoxRoomReservable.Name = "CheckBoxRoomReservable";
            this.CheckBoxRoomReservable.Size = new Size(150, 30);
            this.CheckBoxRoomReservable.TabIndex = 18;
            this.CheckBoxRoomReservable.Text = Strings.Get("FacilityEditor_CheckBoxRoomReservable_Text");
            //
            // CheckBoxRoomActive
            //
            this.PanelBody.Controls.Add(this.CheckBoxRoomActive);
            this.CheckBoxRoomActive.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.CheckBoxRoomActive.Location = new Point(976, 272);
            this.CheckBoxRoomActive.Name = "CheckBoxRoomActive";
            this.CheckBoxRoomActive.Size = new Size(144, 30);
            this.CheckBoxRoomActive.TabIndex = 19;
            this.CheckBoxRoomActive.Text = Strings.Get("FacilityEditor_CheckBoxRoomActive_Text");
            //
            // ButtonNewRoom
            //
            this.PanelBody.Controls.Add(this.ButtonNewRoom);
            this.ButtonNewRoom.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonNewRoom.Location = new Point(820, 312);
            this.ButtonNewRoom.Name = "ButtonNewRoom";
            this.ButtonNewRoom.Size = new Size(96, 44);
            this.ButtonNewRoom.TabIndex = 20;
            this.ButtonNewRoom.Text = TextOr("FacilityEditor_ButtonNewRoom_Text", "New");
            this.ButtonNewRoom.Click += new System.EventHandler(this.ButtonNewRoom_Click);
            //
            // ButtonSaveRoom
            //
            this.PanelBody.Controls.Add(this.ButtonSaveRoom);
            this.ButtonSaveRoom.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonSaveRoom.Location = new Point(922, 312);
            this.ButtonSaveRoom.Name = "ButtonSaveRoom";
            this.ButtonSaveRoom.Size = new Size(96, 44);
            this.ButtonSaveRoom.TabIndex = 21;
            this.ButtonSaveRoom.Text = TextOr("FacilityEditor_ButtonSaveRoom_Text", "Save");
            this.ButtonSaveRoom.Click += new System.EventHandler(this.ButtonSaveRoom_Click);
            //
            // ButtonDeleteRoom
            //
            this.PanelBody.Controls.Add(this.ButtonDeleteRoom);
            this.ButtonDeleteRoom.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonDeleteRoom.Location = new Point(1024, 312);
            this.ButtonDeleteRoom.Name = "ButtonDeleteRoom";
            this.ButtonDeleteRoom.Size = new Size(96, 44);
            this.ButtonDeleteRoom.TabIndex = 22;
            this.ButtonDeleteRoom.Text = TextOr("FacilityEditor_ButtonDeleteRoom_Text", "Delete");
            this.ButtonDeleteRoom.Click += new System.EventHandler(this.ButtonDeleteRoom_Click);
            //
            // LabelFloorPlan
            //
            this.PanelBody.Controls.Add(this.LabelFloorPlan);
            this.LabelFloorPlan.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFloorPlan.Location = new Point(820, 370);
            this.LabelFloorPlan.Name = "LabelFloorPlan";
            this.LabelFloorPlan.Size = new Size(120, 28);
            this.LabelFloorPlan.Text = TextOr("FacilityEditor_LabelFloorPlan_Text", "Floor plan");
            //
            // ComboFloorPlan
            //
            this.PanelBody.Controls.Add(this.ComboFloorPlan);
            this.ComboFloorPlan.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ComboFloorPlan.Location = new Point(944, 368);
            this.ComboFloorPlan.Name = "ComboFloorPlan";
            this.ComboFloorPlan.Size = new Size(176, 30);
            this.ComboFloorPlan.TabIndex = 23;
            this.ComboFloorPlan.DropDownStyle = ComboBoxStyle.DropDownList;
            //
            // ButtonPlaceRoom
            //
            this.PanelBody.Controls.Add(this.ButtonPlaceRoom);
            this.ButtonPlaceRoom.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonPlaceRoom.Location = new Point(944, 408);
            this.ButtonPlaceRoom.Name = "ButtonPlaceRoom";
            this.ButtonPlaceRoom.Size = new Size(176, 44);
            this.ButtonPlaceRoom.TabIndex = 24;
            this.ButtonPlaceRoom.Text = TextOr("FacilityEditor_ButtonPlaceRoom_Text", "Place room");
            this.ButtonPlaceRoom.Click += new System.EventHandler(this.ButtonPlaceRoom_Click);
            //
            // TextBoxFloorName
            //
            this.PanelBody.Controls.Add(this.TextBoxFloorName);
            this.TextBoxFloorName.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxFloorName.Location = new Point(820, 466);
            this.TextBoxFloorName.Name = "TextBoxFloorName";
            this.TextBoxFloorName.Size = new Size(118, 30);
            this.TextBoxFloorName.TabIndex = 25;
            //
            // ButtonAddFloorPlan
            //
            this.PanelBody.Controls.Add(this.ButtonAddFloorPlan);
            this.ButtonAddFloorPlan.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonAddFloorPlan.Location = new Point(944, 460);
            this.ButtonAddFloorPlan.Name = "ButtonAddFloorPlan";
            this.ButtonAddFloorPlan.Size = new Size(176, 44);
            this.ButtonAddFloorPlan.TabIndex = 26;
            this.ButtonAddFloorPlan.Text = TextOr("FacilityEditor_ButtonAddFloorPlan_Text", "Add plan");
            this.ButtonAddFloorPlan.Click += new System.EventHandler(this.ButtonAddFloorPlan_Click);
            //
            // LabelFloorCount, NumericFloorCount, CheckBoxBasement
            //
            this.PanelBody.Controls.Add(this.LabelFloorCount);
            this.LabelFloorCount.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelFloorCount.Location = new Point(336, 428);
            this.LabelFloorCount.Name = "LabelFloorCount";
            this.LabelFloorCount.Size = new Size(160, 28);
            this.LabelFloorCount.Text = TextOr("FacilityEditor_LabelFloorCount_Text", "Floors");
            this.PanelBody.Controls.Add(this.NumericFloorCount);
            this.NumericFloorCount.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.NumericFloorCount.Location = new Point(500, 426);
            this.NumericFloorCount.Minimum = FacilitiesDatabase.MinFloorCount;
            this.NumericFloorCount.Maximum = FacilitiesDatabase.MaxFloorCount;
            this.NumericFloorCount.Name = "NumericFloorCount";
            this.NumericFloorCount.Size = new Size(80, 30);
            this.NumericFloorCount.TabIndex = 34;
            this.PanelBody.Controls.Add(this.CheckBoxBasement);
            this.CheckBoxBasement.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.CheckBoxBasement.Location = new Point(600, 426);
            this.CheckBoxBasement.Name = "CheckBoxBasement";
            this.CheckBoxBasement.Size = new Size(200, 30);
            this.CheckBoxBasement.TabIndex = 35;
            this.CheckBoxBasement.Text = TextOr("FacilityEditor_CheckBoxBasement_Text", "Basement");
            //
            // ButtonRenameFloorPlan, ButtonReplaceFloorPlan, ButtonDeleteFloorPlan
            //
            this.PanelBody.Controls.Add(this.ButtonRenameFloorPlan);
            this.ButtonRenameFloorPlan.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonRenameFloorPlan.Location = new Point(336, 460);
            this.ButtonRenameFloorPlan.Name = "ButtonRenameFloorPlan";
            this.ButtonRenameFloorPlan.Size = new Size(150, 44);
            this.ButtonRenameFloorPlan.TabIndex = 36;
            this.ButtonRenameFloorPlan.Text = TextOr("FacilityEditor_ButtonRenameFloorPlan_Text", "Rename plan");
            this.ButtonRenameFloorPlan.Click += new System.EventHandler(this.ButtonRenameFloorPlan_Click);
            this.PanelBody.Controls.Add(this.ButtonReplaceFloorPlan);
            this.ButtonReplaceFloorPlan.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonReplaceFloorPlan.Location = new Point(493, 460);
            this.ButtonReplaceFloorPlan.Name = "ButtonReplaceFloorPlan";
            this.ButtonReplaceFloorPlan.Size = new Size(150, 44);
            this.ButtonReplaceFloorPlan.TabIndex = 37;
            this.ButtonReplaceFloorPlan.Text = TextOr("FacilityEditor_ButtonReplaceFloorPlan_Text", "New picture");
            this.ButtonReplaceFloorPlan.Click += new System.EventHandler(this.ButtonReplaceFloorPlan_Click);
            this.PanelBody.Controls.Add(this.ButtonDeleteFloorPlan);
            this.ButtonDeleteFloorPlan.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonDeleteFloorPlan.Location = new Point(650, 460);
            this.ButtonDeleteFloorPlan.Name = "ButtonDeleteFloorPlan";
            this.ButtonDeleteFloorPlan.Size = new Size(150, 44);
            this.ButtonDeleteFloorPlan.TabIndex = 38;
            this.ButtonDeleteFloorPlan.Text = TextOr("FacilityEditor_ButtonDeleteFloorPlan_Text", "Delete plan");
            this.ButtonDeleteFloorPlan.Click += new System.EventHandler(this.ButtonDeleteFloorPlan_Click);
            //
            // LabelCalendarId
            //
            this.PanelBody.Controls.Add(this.LabelCalendarId);
            this.LabelCalendarId.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelCalendarId.Location = new Point(16, 522);
            this.LabelCalendarId.Name = "LabelCalendarId";
            this.LabelCalendarId.Size = new Size(240, 28);
            this.LabelCalendarId.Text = Strings.Get("FacilityEditor_LabelCalendarId_Text");
            //
            // TextBoxCalendarId
            //
            this.PanelBody.Controls.Add(this.TextBoxCalendarId);
            this.TextBoxCalendarId.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxCalendarId.Location = new Point(260, 520);
            this.TextBoxCalendarId.Name = "TextBoxCalendarId";
            this.TextBoxCalendarId.Size = new Size(440, 30);
            this.TextBoxCalendarId.TabIndex = 27;
            //
            // ButtonSaveCalendarIds
            //
            this.PanelBody.Controls.Add(this.ButtonSaveCalendarIds);
            this.ButtonSaveCalendarIds.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonSaveCalendarIds.Location = new Point(716, 520);
            this.ButtonSaveCalendarIds.Name = "ButtonSaveCalendarIds";
            this.ButtonSaveCalendarIds.Size = new Size(404, 44);
            this.ButtonSaveCalendarIds.TabIndex = 28;
            this.ButtonSaveCalendarIds.Text = TextOr("FacilityEditor_ButtonSaveCalendarIds_Text", "Save IDs");
            this.ButtonSaveCalendarIds.Click += new System.EventHandler(this.ButtonSaveCalendarIds_Click);
            //
            // LabelPublicCalendarId
            //
            this.PanelBody.Controls.Add(this.LabelPublicCalendarId);
            this.LabelPublicCalendarId.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            this.LabelPublicCalendarId.Location = new Point(16, 574);
            this.LabelPublicCalendarId.Name = "LabelPublicCalendarId";
            this.LabelPublicCalendarId.Size = new Size(240, 28);
            this.LabelPublicCalendarId.Text = Strings.Get("FacilityEditor_LabelPublicCalendarId_Text");
            //
            // TextBoxPublicCalendarId
            //
            this.PanelBody.Controls.Add(this.TextBoxPublicCalendarId);
            this.TextBoxPublicCalendarId.Font = new Font("Segoe UI", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.TextBoxPublicCalendarId.Location = new Point(260, 572);
            this.TextBoxPublicCalendarId.Name = "TextBoxPublicCalendarId";
            this.TextBoxPublicCalendarId.Size = new Size(440, 30);
            this.TextBoxPublicCalendarId.TabIndex = 29;
            //
            // ButtonAuthorizeGoogle
            //
            this.PanelBody.Controls.Add(this.ButtonAuthorizeGoogle);
            this.ButtonAuthorizeGoogle.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonAuthorizeGoogle.Location = new Point(716, 572);
            this.ButtonAuthorizeGoogle.Name = "ButtonAuthorizeGoogle";
            this.ButtonAuthorizeGoogle.Size = new Size(240, 44);
            this.ButtonAuthorizeGoogle.TabIndex = 30;
            this.ButtonAuthorizeGoogle.Text = TextOr("FacilityEditor_ButtonAuthorizeGoogle_Text", "Authorize Google Calendar");
            this.ButtonAuthorizeGoogle.Click += new System.EventHandler(this.ButtonAuthorizeGoogle_Click);
            //
            // ButtonSignOutGoogle
            //
            this.PanelBody.Controls.Add(this.ButtonSignOutGoogle);
            this.ButtonSignOutGoogle.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonSignOutGoogle.Location = new Point(964, 572);
            this.ButtonSignOutGoogle.Name = "ButtonSignOutGoogle";
            this.ButtonSignOutGoogle.Size = new Size(156, 44);
            this.ButtonSignOutGoogle.TabIndex = 31;
            this.ButtonSignOutGoogle.Text = TextOr("FacilityEditor_ButtonSignOutGoogle_Text", "Sign Out Google");
            this.ButtonSignOutGoogle.Click += new System.EventHandler(this.ButtonSignOutGoogle_Click);
            //
            // ButtonFacilityEditorHelp
            //
            this.RockBottomBar.Controls.Add(this.ButtonFacilityEditorHelp);
            this.ButtonFacilityEditorHelp.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonFacilityEditorHelp.Location = new Point(16, 12);
            this.ButtonFacilityEditorHelp.Name = "ButtonFacilityEditorHelp";
            this.ButtonFacilityEditorHelp.Size = new Size(200, 48);
            this.ButtonFacilityEditorHelp.TabIndex = 32;
            this.ButtonFacilityEditorHelp.Text = Strings.Get("FacilityEditor_ButtonFacilityEditorHelp_Text");
            this.ButtonFacilityEditorHelp.Click += new System.EventHandler(this.ButtonFacilityEditorHelp_Click);
            //
            // ButtonClose
            //
            this.RockBottomBar.Controls.Add(this.ButtonClose);
            this.ButtonClose.Font = new Font("Segoe UI Semibold", 13F, FontStyle.Regular, GraphicsUnit.Point);
            this.ButtonClose.Location = new Point(944, 12);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(180, 48);
            this.ButtonClose.TabIndex = 33;
            this.ButtonClose.Text = TextOr("FacilityEditor_ButtonClose_Text", "Close");
            this.ButtonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            //
            // FormFacilityEditor
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(1140, 760);
            this.Controls.Add(this.PanelBody);
            this.Controls.Add(this.RockBottomBar);
            this.Controls.Add(this.RockHeaderBar);
            this.Name = "FormFacilityEditor";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Strings.Get("FacilityEditor_Form_Text");
            this.RockHeaderBar.ResumeLayout(false);
            this.PanelBody.ResumeLayout(false);
            this.PanelBody.PerformLayout();
            this.RockBottomBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private System.Windows.Forms.Label LabelBrand;
        private System.Windows.Forms.Label LabelPageTitle;
        private System.Windows.Forms.Panel PanelBody;
        private PrineZo.UI.RockBottomBar RockBottomBar;
        private System.Windows.Forms.Label LabelEditorTitle;
        private System.Windows.Forms.ListBox ListBoxFacilities;
        private PrineZo.UI.RockPillButton ButtonNewFacility;
        private PrineZo.UI.RockPillButton ButtonSaveFacility;
        private PrineZo.UI.RockPillButton ButtonDeleteFacility;
        private System.Windows.Forms.Label LabelFacilityName;
        private System.Windows.Forms.TextBox TextBoxFacilityName;
        private System.Windows.Forms.Label LabelFacilityDescription;
        private System.Windows.Forms.TextBox TextBoxFacilityDescription;
        private System.Windows.Forms.Label LabelFacilityLocation;
        private System.Windows.Forms.TextBox TextBoxFacilityLocation;
        private System.Windows.Forms.Label LabelFacilityCapacity;
        private System.Windows.Forms.NumericUpDown NumericFacilityCapacity;
        private System.Windows.Forms.Label LabelSetupBuffer;
        private System.Windows.Forms.NumericUpDown NumericSetupBuffer;
        private System.Windows.Forms.Label LabelTeardownBuffer;
        private System.Windows.Forms.NumericUpDown NumericTeardownBuffer;
        private System.Windows.Forms.CheckBox CheckBoxFacilityReservable;
        private System.Windows.Forms.CheckBox CheckBoxFacilityActive;
        private System.Windows.Forms.Label LabelCampusMap;
        private PrineZo.UI.RockPillButton ButtonCampusMapPicture;
        private PrineZo.UI.RockPillButton ButtonPlaceOnCampusMap;
        private System.Windows.Forms.Label LabelPlaceHint;
        private System.Windows.Forms.Label LabelRooms;
        private System.Windows.Forms.ListBox ListBoxRooms;
        private System.Windows.Forms.Label LabelRoomName;
        private System.Windows.Forms.TextBox TextBoxRoomName;
        private System.Windows.Forms.Label LabelRoomNumber;
        private System.Windows.Forms.TextBox TextBoxRoomNumber;
        private System.Windows.Forms.Label LabelRoomCapacity;
        private System.Windows.Forms.NumericUpDown NumericRoomCapacity;
        private System.Windows.Forms.CheckBox CheckBoxRoomReservable;
        private System.Windows.Forms.CheckBox CheckBoxRoomActive;
        private PrineZo.UI.RockPillButton ButtonNewRoom;
        private PrineZo.UI.RockPillButton ButtonSaveRoom;
        private PrineZo.UI.RockPillButton ButtonDeleteRoom;
        private System.Windows.Forms.Label LabelFloorPlan;
        private System.Windows.Forms.ComboBox ComboFloorPlan;
        private PrineZo.UI.RockPillButton ButtonPlaceRoom;
        private System.Windows.Forms.TextBox TextBoxFloorName;
        private PrineZo.UI.RockPillButton ButtonAddFloorPlan;
        private System.Windows.Forms.Label LabelFloorCount;
        private System.Windows.Forms.NumericUpDown NumericFloorCount;
        private System.Windows.Forms.CheckBox CheckBoxBasement;
        private PrineZo.UI.RockPillButton ButtonRenameFloorPlan;
        private PrineZo.UI.RockPillButton ButtonReplaceFloorPlan;
        private PrineZo.UI.RockPillButton ButtonDeleteFloorPlan;
        private System.Windows.Forms.Label LabelCalendarId;
        private System.Windows.Forms.TextBox TextBoxCalendarId;
        private PrineZo.UI.RockPillButton ButtonSaveCalendarIds;
        private System.Windows.Forms.Label LabelPublicCalendarId;
        private System.Windows.Forms.TextBox TextBoxPublicCalendarId;
        private PrineZo.UI.RockPillButton ButtonAuthorizeGoogle;
        private PrineZo.UI.RockPillButton ButtonSignOutGoogle;
        private PrineZo.UI.RockPillButton ButtonFacilityEditorHelp;
        private PrineZo.UI.RockPillButton ButtonClose;
    }
}

