using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    internal sealed partial class StageChordLook
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TableChordLook = new System.Windows.Forms.TableLayoutPanel();
            this.LabelCurrentChordSize = new System.Windows.Forms.Label();
            this.NumericCurrentChordSize = new System.Windows.Forms.NumericUpDown();
            this.LabelCurrentChordUnit = new System.Windows.Forms.Label();
            this.LabelNextChordSize = new System.Windows.Forms.Label();
            this.NumericNextChordSize = new System.Windows.Forms.NumericUpDown();
            this.LabelNextChordUnit = new System.Windows.Forms.Label();
            this.LabelCurrentChordColor = new System.Windows.Forms.Label();
            this.ComboCurrentChordColor = new System.Windows.Forms.ComboBox();
            this.LabelNextChordColor = new System.Windows.Forms.Label();
            this.ComboNextChordColor = new System.Windows.Forms.ComboBox();
            this.TableChordLook.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NumericCurrentChordSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericNextChordSize)).BeginInit();
            this.SuspendLayout();
            // 
            // TableChordLook
            // 
            this.TableChordLook.ColumnCount = 4;
            this.TableChordLook.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26F));
            this.TableChordLook.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 24F));
            this.TableChordLook.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 26F));
            this.TableChordLook.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 24F));
            this.TableChordLook.Controls.Add(this.LabelCurrentChordSize, 0, 0);
            this.TableChordLook.Controls.Add(this.NumericCurrentChordSize, 1, 0);
            this.TableChordLook.Controls.Add(this.LabelCurrentChordUnit, 2, 0);
            this.TableChordLook.SetColumnSpan(this.LabelCurrentChordUnit, 2);
            this.TableChordLook.Controls.Add(this.LabelNextChordSize, 0, 1);
            this.TableChordLook.Controls.Add(this.NumericNextChordSize, 1, 1);
            this.TableChordLook.Controls.Add(this.LabelNextChordUnit, 2, 1);
            this.TableChordLook.SetColumnSpan(this.LabelNextChordUnit, 2);
            this.TableChordLook.Controls.Add(this.LabelCurrentChordColor, 0, 2);
            this.TableChordLook.Controls.Add(this.ComboCurrentChordColor, 1, 2);
            this.TableChordLook.Controls.Add(this.LabelNextChordColor, 2, 2);
            this.TableChordLook.Controls.Add(this.ComboNextChordColor, 3, 2);
            this.TableChordLook.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableChordLook.Location = new System.Drawing.Point(0, 0);
            this.TableChordLook.Margin = new System.Windows.Forms.Padding(0);
            this.TableChordLook.Name = "TableChordLook";
            this.TableChordLook.RowCount = 3;
            this.TableChordLook.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.TableChordLook.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.TableChordLook.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.34F));
            this.TableChordLook.Size = new System.Drawing.Size(520, 108);
            this.TableChordLook.TabIndex = 0;
            // 
            // LabelCurrentChordSize
            // 
            this.LabelCurrentChordSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelCurrentChordSize.ForeColor = System.Drawing.Color.Black;
            this.LabelCurrentChordSize.Location = new System.Drawing.Point(0, 0);
            this.LabelCurrentChordSize.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
            this.LabelCurrentChordSize.Name = "LabelCurrentChordSize";
            this.LabelCurrentChordSize.Size = new System.Drawing.Size(145, 28);
            this.LabelCurrentChordSize.TabIndex = 0;
            this.LabelCurrentChordSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericCurrentChordSize
            // 
            this.NumericCurrentChordSize.BackColor = System.Drawing.Color.White;
            this.NumericCurrentChordSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumericCurrentChordSize.ForeColor = System.Drawing.Color.Black;
            this.NumericCurrentChordSize.Location = new System.Drawing.Point(149, 4);
            this.NumericCurrentChordSize.Margin = new System.Windows.Forms.Padding(4);
            this.NumericCurrentChordSize.Minimum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.NumericCurrentChordSize.Maximum = new decimal(new int[] {
            160,
            0,
            0,
            0});
            this.NumericCurrentChordSize.Name = "NumericCurrentChordSize";
            this.NumericCurrentChordSize.Size = new System.Drawing.Size(106, 27);
            this.NumericCurrentChordSize.TabIndex = 1;
            this.NumericCurrentChordSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.NumericCurrentChordSize.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            // 
            // LabelCurrentChordUnit
            // 
            this.LabelCurrentChordUnit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelCurrentChordUnit.ForeColor = System.Drawing.Color.Black;
            this.LabelCurrentChordUnit.Location = new System.Drawing.Point(263, 0);
            this.LabelCurrentChordUnit.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this.LabelCurrentChordUnit.Name = "LabelCurrentChordUnit";
            this.LabelCurrentChordUnit.Size = new System.Drawing.Size(65, 28);
            this.LabelCurrentChordUnit.TabIndex = 2;
            this.LabelCurrentChordUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelNextChordSize
            // 
            this.LabelNextChordSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelNextChordSize.ForeColor = System.Drawing.Color.Black;
            this.LabelNextChordSize.Location = new System.Drawing.Point(0, 36);
            this.LabelNextChordSize.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
            this.LabelNextChordSize.Name = "LabelNextChordSize";
            this.LabelNextChordSize.Size = new System.Drawing.Size(145, 28);
            this.LabelNextChordSize.TabIndex = 3;
            this.LabelNextChordSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NumericNextChordSize
            // 
            this.NumericNextChordSize.BackColor = System.Drawing.Color.White;
            this.NumericNextChordSize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NumericNextChordSize.ForeColor = System.Drawing.Color.Black;
            this.NumericNextChordSize.Location = new System.Drawing.Point(149, 40);
            this.NumericNextChordSize.Margin = new System.Windows.Forms.Padding(4);
            this.NumericNextChordSize.Minimum = new decimal(new int[] {
            12,
            0,
            0,
            0});
            this.NumericNextChordSize.Maximum = new decimal(new int[] {
            160,
            0,
            0,
            0});
            this.NumericNextChordSize.Name = "NumericNextChordSize";
            this.NumericNextChordSize.Size = new System.Drawing.Size(106, 27);
            this.NumericNextChordSize.TabIndex = 4;
            this.NumericNextChordSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.NumericNextChordSize.Value = new decimal(new int[] {
            32,
            0,
            0,
            0});
            // 
            // LabelNextChordUnit
            // 
            this.LabelNextChordUnit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelNextChordUnit.ForeColor = System.Drawing.Color.Black;
            this.LabelNextChordUnit.Location = new System.Drawing.Point(263, 36);
            this.LabelNextChordUnit.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this.LabelNextChordUnit.Name = "LabelNextChordUnit";
            this.LabelNextChordUnit.Size = new System.Drawing.Size(65, 28);
            this.LabelNextChordUnit.TabIndex = 5;
            this.LabelNextChordUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LabelCurrentChordColor
            // 
            this.LabelCurrentChordColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelCurrentChordColor.ForeColor = System.Drawing.Color.Black;
            this.LabelCurrentChordColor.Location = new System.Drawing.Point(0, 72);
            this.LabelCurrentChordColor.Margin = new System.Windows.Forms.Padding(0, 4, 4, 0);
            this.LabelCurrentChordColor.Name = "LabelCurrentChordColor";
            this.LabelCurrentChordColor.Size = new System.Drawing.Size(145, 36);
            this.LabelCurrentChordColor.TabIndex = 6;
            this.LabelCurrentChordColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ComboCurrentChordColor
            // 
            this.ComboCurrentChordColor.BackColor = System.Drawing.Color.White;
            this.ComboCurrentChordColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ComboCurrentChordColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboCurrentChordColor.ForeColor = System.Drawing.Color.Black;
            this.ComboCurrentChordColor.Location = new System.Drawing.Point(149, 76);
            this.ComboCurrentChordColor.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.ComboCurrentChordColor.Name = "ComboCurrentChordColor";
            this.ComboCurrentChordColor.Size = new System.Drawing.Size(175, 28);
            this.ComboCurrentChordColor.TabIndex = 7;
            // 
            // LabelNextChordColor
            // 
            this.LabelNextChordColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelNextChordColor.ForeColor = System.Drawing.Color.Black;
            this.LabelNextChordColor.Location = new System.Drawing.Point(332, 72);
            this.LabelNextChordColor.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.LabelNextChordColor.Name = "LabelNextChordColor";
            this.LabelNextChordColor.Size = new System.Drawing.Size(85, 36);
            this.LabelNextChordColor.TabIndex = 8;
            this.LabelNextChordColor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ComboNextChordColor
            // 
            this.ComboNextChordColor.BackColor = System.Drawing.Color.White;
            this.ComboNextChordColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ComboNextChordColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboNextChordColor.ForeColor = System.Drawing.Color.Black;
            this.ComboNextChordColor.Location = new System.Drawing.Point(425, 76);
            this.ComboNextChordColor.Margin = new System.Windows.Forms.Padding(4, 4, 0, 0);
            this.ComboNextChordColor.Name = "ComboNextChordColor";
            this.ComboNextChordColor.Size = new System.Drawing.Size(95, 28);
            this.ComboNextChordColor.TabIndex = 9;
            // 
            // StageChordLook
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.TableChordLook);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "StageChordLook";
            this.Size = new System.Drawing.Size(520, 108);
            this.TableChordLook.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NumericCurrentChordSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NumericNextChordSize)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private TableLayoutPanel TableChordLook;
        private Label LabelCurrentChordSize;
        private NumericUpDown NumericCurrentChordSize;
        private Label LabelCurrentChordUnit;
        private Label LabelNextChordSize;
        private NumericUpDown NumericNextChordSize;
        private Label LabelNextChordUnit;
        private Label LabelCurrentChordColor;
        private ComboBox ComboCurrentChordColor;
        private Label LabelNextChordColor;
        private ComboBox ComboNextChordColor;
    }
}
