namespace PrineZo
{
    partial class StageLyricStack
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel TableLyricChord;
        private System.Windows.Forms.Label LabelStageChords;
        private System.Windows.Forms.Label LabelStageLyrics;

        private void InitializeComponent()
        {
            TableLyricChord = new System.Windows.Forms.TableLayoutPanel();
            LabelStageChords = new System.Windows.Forms.Label();
            LabelStageLyrics = new System.Windows.Forms.Label();
            TableLyricChord.SuspendLayout();
            SuspendLayout();
            // 
            // TableLyricChord
            // 
            TableLyricChord.ColumnCount = 1;
            TableLyricChord.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            TableLyricChord.Controls.Add(LabelStageChords, 0, 0);
            TableLyricChord.Controls.Add(LabelStageLyrics, 0, 1);
            TableLyricChord.Dock = System.Windows.Forms.DockStyle.Fill;
            TableLyricChord.Location = new System.Drawing.Point(0, 0);
            TableLyricChord.Name = "TableLyricChord";
            TableLyricChord.RowCount = 2;
            TableLyricChord.RowStyles.Add(new System.Windows.Forms.RowStyle());
            TableLyricChord.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            TableLyricChord.Size = new System.Drawing.Size(800, 400);
            TableLyricChord.TabIndex = 0;
            //
            // LabelStageChords
            //
            LabelStageChords.AutoSize = true;
            LabelStageChords.BackColor = System.Drawing.Color.Black;
            LabelStageChords.Dock = System.Windows.Forms.DockStyle.Fill;
            LabelStageChords.Font = new System.Drawing.Font("Segoe UI", 32F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            LabelStageChords.ForeColor = System.Drawing.Color.White;
            LabelStageChords.Location = new System.Drawing.Point(0, 0);
            LabelStageChords.Margin = new System.Windows.Forms.Padding(0);
            LabelStageChords.Name = "LabelStageChords";
            LabelStageChords.Size = new System.Drawing.Size(800, 59);
            LabelStageChords.TabIndex = 0;
            LabelStageChords.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            LabelStageChords.Visible = false;
            //
            // LabelStageLyrics
            //
            LabelStageLyrics.BackColor = System.Drawing.Color.Black;
            LabelStageLyrics.Dock = System.Windows.Forms.DockStyle.Fill;
            LabelStageLyrics.Font = new System.Drawing.Font("Segoe UI", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            LabelStageLyrics.ForeColor = System.Drawing.Color.White;
            LabelStageLyrics.Location = new System.Drawing.Point(0, 59);
            LabelStageLyrics.Margin = new System.Windows.Forms.Padding(0);
            LabelStageLyrics.Name = "LabelStageLyrics";
            LabelStageLyrics.Size = new System.Drawing.Size(800, 341);
            LabelStageLyrics.TabIndex = 1;
            LabelStageLyrics.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            //
            // StageLyricStack
            //
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            BackColor = System.Drawing.Color.Black;
            Controls.Add(TableLyricChord);
            Name = "StageLyricStack";
            Size = new System.Drawing.Size(800, 400);
            TableLyricChord.ResumeLayout(false);
            TableLyricChord.PerformLayout();
            ResumeLayout(false);
        }
    }
}
