using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    partial class FormVirtualKeyboard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ButtonEscape = new PrineZo.UI.RockPillButton();
            ButtonMinus = new PrineZo.UI.RockPillButton();
            ButtonPlus = new PrineZo.UI.RockPillButton();
            ButtonEnter1 = new PrineZo.UI.RockPillButton();
            ButtonZero = new PrineZo.UI.RockPillButton();
            LabelShiftLocked2 = new System.Windows.Forms.Label();
            ButtonO = new PrineZo.UI.RockPillButton();
            ButtonBackSlash = new PrineZo.UI.RockPillButton();
            ButtonEquals = new PrineZo.UI.RockPillButton();
            ButtonHyphen = new PrineZo.UI.RockPillButton();
            ButtonMultiply = new PrineZo.UI.RockPillButton();
            ButtonDivide = new PrineZo.UI.RockPillButton();
            ButtonRightParen = new PrineZo.UI.RockPillButton();
            ButtonLeftParen = new PrineZo.UI.RockPillButton();
            ButtonAsteric = new PrineZo.UI.RockPillButton();
            ButtonAmperstand = new PrineZo.UI.RockPillButton();
            ButtonCarrot = new PrineZo.UI.RockPillButton();
            ButtonPercent = new PrineZo.UI.RockPillButton();
            ButtonDollarSign = new PrineZo.UI.RockPillButton();
            ButtonPoundSign = new PrineZo.UI.RockPillButton();
            ButtonAtSign = new PrineZo.UI.RockPillButton();
            ButtonExclamation = new PrineZo.UI.RockPillButton();
            ButtonTilde = new PrineZo.UI.RockPillButton();
            ButtonThree = new PrineZo.UI.RockPillButton();
            ButtonTwo = new PrineZo.UI.RockPillButton();
            ButtonOne = new PrineZo.UI.RockPillButton();
            ButtonSix = new PrineZo.UI.RockPillButton();
            ButtonFive = new PrineZo.UI.RockPillButton();
            ButtonFour = new PrineZo.UI.RockPillButton();
            ButtonDecimalpoint = new PrineZo.UI.RockPillButton();
            ButtonNine = new PrineZo.UI.RockPillButton();
            ButtonEight = new PrineZo.UI.RockPillButton();
            ButtonSeven = new PrineZo.UI.RockPillButton();
            ButtonSingleQuote = new PrineZo.UI.RockPillButton();
            ButtonSemicolon = new PrineZo.UI.RockPillButton();
            ButtonL = new PrineZo.UI.RockPillButton();
            ButtonK = new PrineZo.UI.RockPillButton();
            ButtonJ = new PrineZo.UI.RockPillButton();
            ButtonH = new PrineZo.UI.RockPillButton();
            ButtonG = new PrineZo.UI.RockPillButton();
            ButtonBkSpc = new PrineZo.UI.RockPillButton();
            ButtonDownArrow = new PrineZo.UI.RockPillButton();
            ButtonUpArrow = new PrineZo.UI.RockPillButton();
            ButtonRightArrow = new PrineZo.UI.RockPillButton();
            ButtonLeftArrow = new PrineZo.UI.RockPillButton();
            LabelCntrlLocked2 = new System.Windows.Forms.Label();
            CheckBoxCntrlLocked2 = new PrineZo.UI.RockToggle();
            CheckBoxShift2 = new PrineZo.UI.RockToggle();
            ButtonTab = new PrineZo.UI.RockPillButton();
            ButtonRightBracket = new PrineZo.UI.RockPillButton();
            ButtonForwardSlash = new PrineZo.UI.RockPillButton();
            ButtonLeftBracket = new PrineZo.UI.RockPillButton();
            ButtonPeriod = new PrineZo.UI.RockPillButton();
            ButtonP = new PrineZo.UI.RockPillButton();
            ButtonComma = new PrineZo.UI.RockPillButton();
            ButtonI = new PrineZo.UI.RockPillButton();
            ButtonM = new PrineZo.UI.RockPillButton();
            ButtonU = new PrineZo.UI.RockPillButton();
            ButtonN = new PrineZo.UI.RockPillButton();
            ButtonY = new PrineZo.UI.RockPillButton();
            ButtonB = new PrineZo.UI.RockPillButton();
            ButtonT = new PrineZo.UI.RockPillButton();
            ButtonV = new PrineZo.UI.RockPillButton();
            ButtonF = new PrineZo.UI.RockPillButton();
            ButtonR = new PrineZo.UI.RockPillButton();
            ButtonC = new PrineZo.UI.RockPillButton();
            ButtonD = new PrineZo.UI.RockPillButton();
            ButtonE = new PrineZo.UI.RockPillButton();
            ButtonX = new PrineZo.UI.RockPillButton();
            ButtonS = new PrineZo.UI.RockPillButton();
            ButtonW = new PrineZo.UI.RockPillButton();
            ButtonEnter2 = new PrineZo.UI.RockPillButton();
            ButtonZ = new PrineZo.UI.RockPillButton();
            ButtonA = new PrineZo.UI.RockPillButton();
            LabelCapsLocked = new System.Windows.Forms.Label();
            LabelCntrlLocked = new System.Windows.Forms.Label();
            CheckBoxCntrlLocked = new PrineZo.UI.RockToggle();
            LabelShiftLocked = new System.Windows.Forms.Label();
            CheckBoxShift = new PrineZo.UI.RockToggle();
            ButtonQ = new PrineZo.UI.RockPillButton();
            ButtonSpace = new PrineZo.UI.RockPillButton();
            ButtonSermonNotesClose = new PrineZo.UI.RockPillButton();
            ButtonBreak = new PrineZo.UI.RockPillButton();
            ButtonHome = new PrineZo.UI.RockPillButton();
            ButtonEnd = new PrineZo.UI.RockPillButton();
            ButtonClear = new PrineZo.UI.RockPillButton();
            ButtonPageUp = new PrineZo.UI.RockPillButton();
            ButtonDelete = new PrineZo.UI.RockPillButton();
            ButtonInsert = new PrineZo.UI.RockPillButton();
            ButtonPageDown = new PrineZo.UI.RockPillButton();
            ButtonPrint = new PrineZo.UI.RockPillButton();
            CheckBoxCapsLocked = new PrineZo.UI.RockToggle();
            LabelUseVoiceLock = new Label();
            CheckBoxUseVoice = new PrineZo.UI.RockToggle();
            ButtonMic = new PrineZo.UI.RockPillButton();
            SuspendLayout();
            // 
            // ButtonEscape
            // 
            ButtonEscape.Font = new Font("Segoe UI", 13.5F, FontStyle.Bold);
            ButtonEscape.Location = new Point(1644, 179);
            ButtonEscape.Margin = new Padding(4, 4, 4, 4);
            ButtonEscape.Name = "ButtonEscape";
            ButtonEscape.CenterText = true;
            ButtonEscape.Size = new Size(100, 100);
            ButtonEscape.TabIndex = 201;
            ButtonEscape.Text = "Esc";
            ButtonEscape.Click += ButtonEscape_Click;
            // 
            // ButtonMinus
            // 
            ButtonMinus.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonMinus.Location = new Point(1961, 179);
            ButtonMinus.Margin = new Padding(4, 4, 4, 4);
            ButtonMinus.Name = "ButtonMinus";
            ButtonMinus.CenterText = true;
            ButtonMinus.Size = new Size(100, 100);
            ButtonMinus.TabIndex = 200;
            ButtonMinus.Text = "-";
            ButtonMinus.Click += SingleSymbolButton_Click;
            // 
            // ButtonPlus
            // 
            ButtonPlus.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonPlus.Location = new Point(1961, 284);
            ButtonPlus.Margin = new Padding(4, 4, 4, 4);
            ButtonPlus.Name = "ButtonPlus";
            ButtonPlus.CenterText = true;
            ButtonPlus.Size = new Size(100, 205);
            ButtonPlus.TabIndex = 199;
            ButtonPlus.Text = "+";
            ButtonPlus.Click += ButtonPlus_Click;
            // 
            // ButtonEnter1
            // 
            ButtonEnter1.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonEnter1.Location = new Point(1961, 496);
            ButtonEnter1.Margin = new Padding(4, 4, 4, 4);
            ButtonEnter1.Name = "ButtonEnter1";
            ButtonEnter1.CenterText = true;
            ButtonEnter1.Size = new Size(100, 204);
            ButtonEnter1.TabIndex = 198;
            ButtonEnter1.Click += ButtonEnter1_Click;
            // 
            // ButtonZero
            // 
            ButtonZero.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonZero.Location = new Point(1644, 601);
            ButtonZero.Margin = new Padding(4, 4, 4, 4);
            ButtonZero.Name = "ButtonZero";
            ButtonZero.CenterText = true;
            ButtonZero.Size = new Size(205, 100);
            ButtonZero.TabIndex = 197;
            ButtonZero.Text = "0";
            ButtonZero.Click += SingleSymbolButton_Click;
            // 
            // LabelShiftLocked2
            // 
            LabelShiftLocked2.AutoSize = true;
            LabelShiftLocked2.BackColor = SystemColors.ControlLight;
            LabelShiftLocked2.Font = new Font("Microsoft Sans Serif", 4.5F, FontStyle.Bold);
            LabelShiftLocked2.Location = new Point(1545, 516);
            LabelShiftLocked2.Margin = new Padding(4, 0, 4, 0);
            LabelShiftLocked2.MinimumSize = new Size(29, 29);
            LabelShiftLocked2.Name = "LabelShiftLocked2";
            LabelShiftLocked2.Visible = false;
            LabelShiftLocked2.Size = new Size(29, 29);
            LabelShiftLocked2.TabIndex = 155;
            // 
            // ButtonO
            // 
            ButtonO.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonO.Location = new Point(1076, 284);
            ButtonO.Margin = new Padding(4, 4, 4, 4);
            ButtonO.Name = "ButtonO";
            ButtonO.CenterText = true;
            ButtonO.Size = new Size(100, 100);
            ButtonO.TabIndex = 196;
            ButtonO.Text = "O";
            ButtonO.Click += LetterButton_Click;
            // 
            // ButtonBackSlash
            // 
            ButtonBackSlash.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonBackSlash.Location = new Point(1500, 284);
            ButtonBackSlash.Margin = new Padding(4, 4, 4, 4);
            ButtonBackSlash.Name = "ButtonBackSlash";
            ButtonBackSlash.CenterText = true;
            ButtonBackSlash.Size = new Size(97, 100);
            ButtonBackSlash.TabIndex = 195;
            ButtonBackSlash.Text = "|\r\n\\";
            ButtonBackSlash.Click += NumberSymbolButton_Click;
            // 
            // ButtonEquals
            // 
            ButtonEquals.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonEquals.Location = new Point(1288, 179);
            ButtonEquals.Margin = new Padding(4, 4, 4, 4);
            ButtonEquals.Name = "ButtonEquals";
            ButtonEquals.CenterText = true;
            ButtonEquals.Size = new Size(100, 100);
            ButtonEquals.TabIndex = 194;
            ButtonEquals.Text = "+\r\n=";
            ButtonEquals.Click += NumberSymbolButton_Click;
            // 
            // ButtonHyphen
            // 
            ButtonHyphen.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonHyphen.Location = new Point(1183, 179);
            ButtonHyphen.Margin = new Padding(4, 4, 4, 4);
            ButtonHyphen.Name = "ButtonHyphen";
            ButtonHyphen.CenterText = true;
            ButtonHyphen.Size = new Size(100, 100);
            ButtonHyphen.TabIndex = 193;
            ButtonHyphen.Text = "_\r\n-";
            ButtonHyphen.Click += NumberSymbolButton_Click;
            // 
            // ButtonMultiply
            // 
            ButtonMultiply.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonMultiply.Location = new Point(1856, 179);
            ButtonMultiply.Margin = new Padding(4, 4, 4, 4);
            ButtonMultiply.Name = "ButtonMultiply";
            ButtonMultiply.CenterText = true;
            ButtonMultiply.Size = new Size(100, 100);
            ButtonMultiply.TabIndex = 192;
            ButtonMultiply.Text = "*";
            ButtonMultiply.Click += SpecialCharButton_Click;
            // 
            // ButtonDivide
            // 
            ButtonDivide.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonDivide.Location = new Point(1749, 179);
            ButtonDivide.Margin = new Padding(4, 4, 4, 4);
            ButtonDivide.Name = "ButtonDivide";
            ButtonDivide.CenterText = true;
            ButtonDivide.Size = new Size(100, 100);
            ButtonDivide.TabIndex = 191;
            ButtonDivide.Text = "/";
            ButtonDivide.Click += SpecialCharButton_Click;
            // 
            // ButtonRightParen
            // 
            ButtonRightParen.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonRightParen.Location = new Point(1076, 179);
            ButtonRightParen.Margin = new Padding(4, 4, 4, 4);
            ButtonRightParen.Name = "ButtonRightParen";
            ButtonRightParen.CenterText = true;
            ButtonRightParen.Size = new Size(100, 100);
            ButtonRightParen.TabIndex = 190;
            ButtonRightParen.Text = ")";
            ButtonRightParen.Click += SpecialCharButton_Click;
            // 
            // ButtonLeftParen
            // 
            ButtonLeftParen.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonLeftParen.Location = new Point(971, 179);
            ButtonLeftParen.Margin = new Padding(4, 4, 4, 4);
            ButtonLeftParen.Name = "ButtonLeftParen";
            ButtonLeftParen.CenterText = true;
            ButtonLeftParen.Size = new Size(100, 100);
            ButtonLeftParen.TabIndex = 189;
            ButtonLeftParen.Text = "(";
            ButtonLeftParen.Click += SpecialCharButton_Click;
            // 
            // ButtonAsteric
            // 
            ButtonAsteric.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonAsteric.Location = new Point(864, 179);
            ButtonAsteric.Margin = new Padding(4, 4, 4, 4);
            ButtonAsteric.Name = "ButtonAsteric";
            ButtonAsteric.CenterText = true;
            ButtonAsteric.Size = new Size(100, 100);
            ButtonAsteric.TabIndex = 188;
            ButtonAsteric.Text = "*";
            ButtonAsteric.Click += SpecialCharButton_Click;
            // 
            // ButtonAmperstand
            // 
            ButtonAmperstand.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonAmperstand.Location = new Point(759, 179);
            ButtonAmperstand.Margin = new Padding(4, 4, 4, 4);
            ButtonAmperstand.Name = "ButtonAmperstand";
            ButtonAmperstand.CenterText = true;
            ButtonAmperstand.Size = new Size(100, 100);
            ButtonAmperstand.TabIndex = 187;
            ButtonAmperstand.Text = "&&";
            ButtonAmperstand.Click += SpecialCharButton_Click;
            // 
            // ButtonCarrot
            // 
            ButtonCarrot.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonCarrot.Location = new Point(652, 179);
            ButtonCarrot.Margin = new Padding(4, 4, 4, 4);
            ButtonCarrot.Name = "ButtonCarrot";
            ButtonCarrot.CenterText = true;
            ButtonCarrot.Size = new Size(100, 100);
            ButtonCarrot.TabIndex = 186;
            ButtonCarrot.Text = "^";
            ButtonCarrot.Click += SpecialCharButton_Click;
            // 
            // ButtonPercent
            // 
            ButtonPercent.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonPercent.Location = new Point(547, 179);
            ButtonPercent.Margin = new Padding(4, 4, 4, 4);
            ButtonPercent.Name = "ButtonPercent";
            ButtonPercent.CenterText = true;
            ButtonPercent.Size = new Size(100, 100);
            ButtonPercent.TabIndex = 185;
            ButtonPercent.Text = "%";
            ButtonPercent.Click += SpecialCharButton_Click;
            // 
            // ButtonDollarSign
            // 
            ButtonDollarSign.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonDollarSign.Location = new Point(440, 179);
            ButtonDollarSign.Margin = new Padding(4, 4, 4, 4);
            ButtonDollarSign.Name = "ButtonDollarSign";
            ButtonDollarSign.CenterText = true;
            ButtonDollarSign.Size = new Size(100, 100);
            ButtonDollarSign.TabIndex = 184;
            ButtonDollarSign.Text = "$";
            ButtonDollarSign.Click += SpecialCharButton_Click;
            // 
            // ButtonPoundSign
            // 
            ButtonPoundSign.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonPoundSign.Location = new Point(333, 179);
            ButtonPoundSign.Margin = new Padding(4, 4, 4, 4);
            ButtonPoundSign.Name = "ButtonPoundSign";
            ButtonPoundSign.CenterText = true;
            ButtonPoundSign.Size = new Size(100, 100);
            ButtonPoundSign.TabIndex = 183;
            ButtonPoundSign.Text = "#";
            ButtonPoundSign.Click += SpecialCharButton_Click;
            // 
            // ButtonAtSign
            // 
            ButtonAtSign.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonAtSign.Location = new Point(228, 179);
            ButtonAtSign.Margin = new Padding(4, 4, 4, 4);
            ButtonAtSign.Name = "ButtonAtSign";
            ButtonAtSign.CenterText = true;
            ButtonAtSign.Size = new Size(100, 100);
            ButtonAtSign.TabIndex = 182;
            ButtonAtSign.Text = "@";
            ButtonAtSign.Click += SpecialCharButton_Click;
            // 
            // ButtonExclamation
            // 
            ButtonExclamation.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonExclamation.Location = new Point(121, 179);
            ButtonExclamation.Margin = new Padding(4, 4, 4, 4);
            ButtonExclamation.Name = "ButtonExclamation";
            ButtonExclamation.CenterText = true;
            ButtonExclamation.Size = new Size(100, 100);
            ButtonExclamation.TabIndex = 181;
            ButtonExclamation.Text = "!";
            ButtonExclamation.Click += SpecialCharButton_Click;
            // 
            // ButtonTilde
            // 
            ButtonTilde.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonTilde.Location = new Point(16, 179);
            ButtonTilde.Margin = new Padding(4, 4, 4, 4);
            ButtonTilde.Name = "ButtonTilde";
            ButtonTilde.CenterText = true;
            ButtonTilde.Size = new Size(100, 100);
            ButtonTilde.TabIndex = 180;
            ButtonTilde.Text = "~\r\n`";
            ButtonTilde.Click += NumberSymbolButton_Click;
            // 
            // ButtonThree
            // 
            ButtonThree.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonThree.Location = new Point(1856, 496);
            ButtonThree.Margin = new Padding(4, 4, 4, 4);
            ButtonThree.Name = "ButtonThree";
            ButtonThree.CenterText = true;
            ButtonThree.Size = new Size(100, 100);
            ButtonThree.TabIndex = 179;
            ButtonThree.Text = "3";
            ButtonThree.Click += SingleSymbolButton_Click;
            // 
            // ButtonTwo
            // 
            ButtonTwo.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonTwo.Location = new Point(1749, 496);
            ButtonTwo.Margin = new Padding(4, 4, 4, 4);
            ButtonTwo.Name = "ButtonTwo";
            ButtonTwo.CenterText = true;
            ButtonTwo.Size = new Size(100, 100);
            ButtonTwo.TabIndex = 178;
            ButtonTwo.Text = "2";
            ButtonTwo.Click += SingleSymbolButton_Click;
            // 
            // ButtonOne
            // 
            ButtonOne.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonOne.Location = new Point(1644, 496);
            ButtonOne.Margin = new Padding(4, 4, 4, 4);
            ButtonOne.Name = "ButtonOne";
            ButtonOne.CenterText = true;
            ButtonOne.Size = new Size(100, 100);
            ButtonOne.TabIndex = 177;
            ButtonOne.Text = "1";
            ButtonOne.Click += SingleSymbolButton_Click;
            // 
            // ButtonSix
            // 
            ButtonSix.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonSix.Location = new Point(1856, 391);
            ButtonSix.Margin = new Padding(4, 4, 4, 4);
            ButtonSix.Name = "ButtonSix";
            ButtonSix.CenterText = true;
            ButtonSix.Size = new Size(100, 100);
            ButtonSix.TabIndex = 176;
            ButtonSix.Text = "6";
            ButtonSix.Click += SingleSymbolButton_Click;
            // 
            // ButtonFive
            // 
            ButtonFive.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonFive.Location = new Point(1749, 391);
            ButtonFive.Margin = new Padding(4, 4, 4, 4);
            ButtonFive.Name = "ButtonFive";
            ButtonFive.CenterText = true;
            ButtonFive.Size = new Size(100, 100);
            ButtonFive.TabIndex = 175;
            ButtonFive.Text = "5";
            ButtonFive.Click += SingleSymbolButton_Click;
            // 
            // ButtonFour
            // 
            ButtonFour.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonFour.Location = new Point(1644, 391);
            ButtonFour.Margin = new Padding(4, 4, 4, 4);
            ButtonFour.Name = "ButtonFour";
            ButtonFour.CenterText = true;
            ButtonFour.Size = new Size(100, 100);
            ButtonFour.TabIndex = 174;
            ButtonFour.Text = "4";
            ButtonFour.Click += SingleSymbolButton_Click;
            // 
            // ButtonDecimalpoint
            // 
            ButtonDecimalpoint.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonDecimalpoint.Location = new Point(1856, 601);
            ButtonDecimalpoint.Margin = new Padding(4, 4, 4, 4);
            ButtonDecimalpoint.Name = "ButtonDecimalpoint";
            ButtonDecimalpoint.CenterText = true;
            ButtonDecimalpoint.Size = new Size(100, 100);
            ButtonDecimalpoint.TabIndex = 173;
            ButtonDecimalpoint.Text = ".";
            ButtonDecimalpoint.Click += SingleSymbolButton_Click;
            // 
            // ButtonNine
            // 
            ButtonNine.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonNine.Location = new Point(1856, 284);
            ButtonNine.Margin = new Padding(4, 4, 4, 4);
            ButtonNine.Name = "ButtonNine";
            ButtonNine.CenterText = true;
            ButtonNine.Size = new Size(100, 100);
            ButtonNine.TabIndex = 172;
            ButtonNine.Text = "9";
            ButtonNine.Click += SingleSymbolButton_Click;
            // 
            // ButtonEight
            // 
            ButtonEight.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonEight.Location = new Point(1749, 284);
            ButtonEight.Margin = new Padding(4, 4, 4, 4);
            ButtonEight.Name = "ButtonEight";
            ButtonEight.CenterText = true;
            ButtonEight.Size = new Size(100, 100);
            ButtonEight.TabIndex = 171;
            ButtonEight.Text = "8";
            ButtonEight.Click += SingleSymbolButton_Click;
            // 
            // ButtonSeven
            // 
            ButtonSeven.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonSeven.Location = new Point(1644, 284);
            ButtonSeven.Margin = new Padding(4, 4, 4, 4);
            ButtonSeven.Name = "ButtonSeven";
            ButtonSeven.CenterText = true;
            ButtonSeven.Size = new Size(100, 100);
            ButtonSeven.TabIndex = 170;
            ButtonSeven.Text = "7";
            ButtonSeven.Click += SingleSymbolButton_Click;
            // 
            // ButtonSingleQuote
            // 
            ButtonSingleQuote.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonSingleQuote.Location = new Point(1289, 391);
            ButtonSingleQuote.Margin = new Padding(4, 4, 4, 4);
            ButtonSingleQuote.Name = "ButtonSingleQuote";
            ButtonSingleQuote.CenterText = true;
            ButtonSingleQuote.Size = new Size(100, 100);
            ButtonSingleQuote.TabIndex = 169;
            ButtonSingleQuote.Text = "\"\r\n'";
            ButtonSingleQuote.Click += NumberSymbolButton_Click;
            // 
            // ButtonSemicolon
            // 
            ButtonSemicolon.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonSemicolon.Location = new Point(1184, 391);
            ButtonSemicolon.Margin = new Padding(4, 4, 4, 4);
            ButtonSemicolon.Name = "ButtonSemicolon";
            ButtonSemicolon.CenterText = true;
            ButtonSemicolon.Size = new Size(100, 100);
            ButtonSemicolon.TabIndex = 168;
            ButtonSemicolon.Text = ":\r\n;";
            ButtonSemicolon.Click += NumberSymbolButton_Click;
            // 
            // ButtonL
            // 
            ButtonL.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonL.Location = new Point(1077, 391);
            ButtonL.Margin = new Padding(4, 4, 4, 4);
            ButtonL.Name = "ButtonL";
            ButtonL.CenterText = true;
            ButtonL.Size = new Size(100, 100);
            ButtonL.TabIndex = 167;
            ButtonL.Text = "L";
            ButtonL.Click += LetterButton_Click;
            // 
            // ButtonK
            // 
            ButtonK.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonK.Location = new Point(969, 391);
            ButtonK.Margin = new Padding(4, 4, 4, 4);
            ButtonK.Name = "ButtonK";
            ButtonK.CenterText = true;
            ButtonK.Size = new Size(100, 100);
            ButtonK.TabIndex = 166;
            ButtonK.Text = "K";
            ButtonK.Click += LetterButton_Click;
            // 
            // ButtonJ
            // 
            ButtonJ.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonJ.Location = new Point(864, 391);
            ButtonJ.Margin = new Padding(4, 4, 4, 4);
            ButtonJ.Name = "ButtonJ";
            ButtonJ.CenterText = true;
            ButtonJ.Size = new Size(100, 100);
            ButtonJ.TabIndex = 165;
            ButtonJ.Text = "J";
            ButtonJ.Click += LetterButton_Click;
            // 
            // ButtonH
            // 
            ButtonH.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonH.Location = new Point(759, 391);
            ButtonH.Margin = new Padding(4, 4, 4, 4);
            ButtonH.Name = "ButtonH";
            ButtonH.CenterText = true;
            ButtonH.Size = new Size(100, 100);
            ButtonH.TabIndex = 164;
            ButtonH.Text = "H";
            ButtonH.Click += LetterButton_Click;
            // 
            // ButtonG
            // 
            ButtonG.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonG.Location = new Point(652, 391);
            ButtonG.Margin = new Padding(4, 4, 4, 4);
            ButtonG.Name = "ButtonG";
            ButtonG.CenterText = true;
            ButtonG.Size = new Size(100, 100);
            ButtonG.TabIndex = 163;
            ButtonG.Text = "G";
            ButtonG.Click += LetterButton_Click;
            // 
            // ButtonBkSpc
            // 
            ButtonBkSpc.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonBkSpc.Location = new Point(1395, 179);
            ButtonBkSpc.Margin = new Padding(4, 4, 4, 4);
            ButtonBkSpc.Name = "ButtonBkSpc";
            ButtonBkSpc.CenterText = true;
            ButtonBkSpc.Size = new Size(203, 100);
            ButtonBkSpc.TabIndex = 162;
            ButtonBkSpc.Text = "Bk Spc";
            ButtonBkSpc.Click += ButtonBkSpc_Click;
            // 
            // ButtonDownArrow
            // 
            ButtonDownArrow.Font = new Font("Segoe UI", 10.5F, FontStyle.Bold);
            ButtonDownArrow.Location = new Point(1292, 604);
            ButtonDownArrow.Margin = new Padding(4, 4, 4, 4);
            ButtonDownArrow.Name = "ButtonDownArrow";
            ButtonDownArrow.CenterText = true;
            ButtonDownArrow.Size = new Size(100, 100);
            ButtonDownArrow.TabIndex = 161;
            ButtonDownArrow.TextAlign = ContentAlignment.TopCenter;
            ButtonDownArrow.Click += ButtonDownArrow_Click;
            // 
            // ButtonUpArrow
            // 
            ButtonUpArrow.Font = new Font("Segoe UI", 10.5F, FontStyle.Bold);
            ButtonUpArrow.Location = new Point(1185, 604);
            ButtonUpArrow.Margin = new Padding(4, 4, 4, 4);
            ButtonUpArrow.Name = "ButtonUpArrow";
            ButtonUpArrow.CenterText = true;
            ButtonUpArrow.Size = new Size(100, 100);
            ButtonUpArrow.TabIndex = 160;
            ButtonUpArrow.TextAlign = ContentAlignment.TopCenter;
            ButtonUpArrow.Click += ButtonUpArrow_Click;
            // 
            // ButtonRightArrow
            // 
            ButtonRightArrow.Font = new Font("Segoe UI", 10.5F, FontStyle.Bold);
            ButtonRightArrow.Location = new Point(1080, 604);
            ButtonRightArrow.Margin = new Padding(4, 4, 4, 4);
            ButtonRightArrow.Name = "ButtonRightArrow";
            ButtonRightArrow.CenterText = true;
            ButtonRightArrow.Size = new Size(100, 100);
            ButtonRightArrow.TabIndex = 159;
            ButtonRightArrow.TextAlign = ContentAlignment.TopCenter;
            ButtonRightArrow.Click += ButtonRightArrow_Click;
            // 
            // ButtonLeftArrow
            // 
            ButtonLeftArrow.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonLeftArrow.Location = new Point(973, 604);
            ButtonLeftArrow.Margin = new Padding(4, 4, 4, 4);
            ButtonLeftArrow.Name = "ButtonLeftArrow";
            ButtonLeftArrow.CenterText = true;
            ButtonLeftArrow.Size = new Size(100, 100);
            ButtonLeftArrow.TabIndex = 158;
            ButtonLeftArrow.Click += ButtonLeftArrow_Click;
            // 
            // LabelCntrlLocked2
            // 
            LabelCntrlLocked2.AutoSize = true;
            LabelCntrlLocked2.BackColor = SystemColors.ControlLight;
            LabelCntrlLocked2.Font = new Font("Microsoft Sans Serif", 4.5F, FontStyle.Bold);
            LabelCntrlLocked2.Location = new Point(1545, 621);
            LabelCntrlLocked2.Margin = new Padding(4, 0, 4, 0);
            LabelCntrlLocked2.MinimumSize = new Size(29, 29);
            LabelCntrlLocked2.Name = "LabelCntrlLocked2";
            LabelCntrlLocked2.Visible = false;
            LabelCntrlLocked2.Size = new Size(29, 29);
            LabelCntrlLocked2.TabIndex = 157;
            // 
            // CheckBoxCntrlLocked2
            // 
            CheckBoxCntrlLocked2.AutoSize = false;
            CheckBoxCntrlLocked2.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxCntrlLocked2.Location = new Point(1397, 604);
            CheckBoxCntrlLocked2.Margin = new Padding(4, 4, 4, 4);
            CheckBoxCntrlLocked2.MinimumSize = new Size(200, 100);
            CheckBoxCntrlLocked2.Name = "CheckBoxCntrlLocked2";
            CheckBoxCntrlLocked2.Size = new Size(200, 100);
            CheckBoxCntrlLocked2.TabIndex = 156;
            CheckBoxCntrlLocked2.Text = "Ctrl";
            CheckBoxCntrlLocked2.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxCntrlLocked2.CheckedChanged += CheckBoxControlLocked2_CheckedChanged;
            // 
            // CheckBoxShift2
            // 
            CheckBoxShift2.AutoSize = false;
            CheckBoxShift2.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxShift2.Location = new Point(1348, 499);
            CheckBoxShift2.Margin = new Padding(4, 4, 4, 4);
            CheckBoxShift2.MinimumSize = new Size(249, 100);
            CheckBoxShift2.Name = "CheckBoxShift2";
            CheckBoxShift2.Size = new Size(249, 100);
            CheckBoxShift2.TabIndex = 154;
            CheckBoxShift2.Text = "Shift";
            CheckBoxShift2.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxShift2.CheckedChanged += CheckBoxShift2_CheckedChanged;
            // 
            // ButtonTab
            // 
            ButtonTab.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonTab.Location = new Point(16, 284);
            ButtonTab.Margin = new Padding(4, 4, 4, 4);
            ButtonTab.Name = "ButtonTab";
            ButtonTab.CenterText = true;
            ButtonTab.Size = new Size(205, 100);
            ButtonTab.TabIndex = 153;
            ButtonTab.Text = "Tab";
            ButtonTab.Click += ButtonTab_Click;
            // 
            // ButtonRightBracket
            // 
            ButtonRightBracket.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonRightBracket.Location = new Point(1393, 284);
            ButtonRightBracket.Margin = new Padding(4, 4, 4, 4);
            ButtonRightBracket.Name = "ButtonRightBracket";
            ButtonRightBracket.CenterText = true;
            ButtonRightBracket.Size = new Size(100, 100);
            ButtonRightBracket.TabIndex = 152;
            ButtonRightBracket.Text = "}\r\n]";
            ButtonRightBracket.Click += NumberSymbolButton_Click;
            // 
            // ButtonForwardSlash
            // 
            ButtonForwardSlash.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonForwardSlash.Location = new Point(1232, 499);
            ButtonForwardSlash.Margin = new Padding(4, 4, 4, 4);
            ButtonForwardSlash.Name = "ButtonForwardSlash";
            ButtonForwardSlash.CenterText = true;
            ButtonForwardSlash.Size = new Size(100, 100);
            ButtonForwardSlash.TabIndex = 151;
            ButtonForwardSlash.Text = "?\r\n/";
            ButtonForwardSlash.Click += NumberSymbolButton_Click;
            // 
            // ButtonLeftBracket
            // 
            ButtonLeftBracket.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonLeftBracket.Location = new Point(1288, 284);
            ButtonLeftBracket.Margin = new Padding(4, 4, 4, 4);
            ButtonLeftBracket.Name = "ButtonLeftBracket";
            ButtonLeftBracket.CenterText = true;
            ButtonLeftBracket.Size = new Size(100, 100);
            ButtonLeftBracket.TabIndex = 150;
            ButtonLeftBracket.Text = "{\r\n[";
            ButtonLeftBracket.Click += NumberSymbolButton_Click;
            // 
            // ButtonPeriod
            // 
            ButtonPeriod.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonPeriod.Location = new Point(1125, 499);
            ButtonPeriod.Margin = new Padding(4, 4, 4, 4);
            ButtonPeriod.Name = "ButtonPeriod";
            ButtonPeriod.CenterText = true;
            ButtonPeriod.Size = new Size(100, 100);
            ButtonPeriod.TabIndex = 149;
            ButtonPeriod.Text = ">\r\n.";
            ButtonPeriod.Click += NumberSymbolButton_Click;
            // 
            // ButtonP
            // 
            ButtonP.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonP.Location = new Point(1181, 284);
            ButtonP.Margin = new Padding(4, 4, 4, 4);
            ButtonP.Name = "ButtonP";
            ButtonP.CenterText = true;
            ButtonP.Size = new Size(100, 100);
            ButtonP.TabIndex = 148;
            ButtonP.Text = "P";
            ButtonP.Click += LetterButton_Click;
            // 
            // ButtonComma
            // 
            ButtonComma.Font = new Font("Segoe UI", 15F, FontStyle.Bold);
            ButtonComma.Location = new Point(1020, 499);
            ButtonComma.Margin = new Padding(4, 4, 4, 4);
            ButtonComma.Name = "ButtonComma";
            ButtonComma.CenterText = true;
            ButtonComma.Size = new Size(100, 100);
            ButtonComma.TabIndex = 147;
            ButtonComma.Text = "<\r\n,";
            ButtonComma.Click += NumberSymbolButton_Click;
            // 
            // ButtonI
            // 
            ButtonI.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonI.Location = new Point(969, 284);
            ButtonI.Margin = new Padding(4, 4, 4, 4);
            ButtonI.Name = "ButtonI";
            ButtonI.CenterText = true;
            ButtonI.Size = new Size(100, 100);
            ButtonI.TabIndex = 146;
            ButtonI.Text = "I";
            ButtonI.Click += LetterButton_Click;
            // 
            // ButtonM
            // 
            ButtonM.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonM.Location = new Point(913, 499);
            ButtonM.Margin = new Padding(4, 4, 4, 4);
            ButtonM.Name = "ButtonM";
            ButtonM.CenterText = true;
            ButtonM.Size = new Size(100, 100);
            ButtonM.TabIndex = 145;
            ButtonM.Text = "M";
            ButtonM.Click += LetterButton_Click;
            // 
            // ButtonU
            // 
            ButtonU.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonU.Location = new Point(864, 284);
            ButtonU.Margin = new Padding(4, 4, 4, 4);
            ButtonU.Name = "ButtonU";
            ButtonU.CenterText = true;
            ButtonU.Size = new Size(100, 100);
            ButtonU.TabIndex = 144;
            ButtonU.Text = "U";
            ButtonU.Click += LetterButton_Click;
            // 
            // ButtonN
            // 
            ButtonN.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonN.Location = new Point(801, 499);
            ButtonN.Margin = new Padding(4, 4, 4, 4);
            ButtonN.Name = "ButtonN";
            ButtonN.CenterText = true;
            ButtonN.Size = new Size(100, 100);
            ButtonN.TabIndex = 143;
            ButtonN.Text = "N";
            ButtonN.Click += LetterButton_Click;
            // 
            // ButtonY
            // 
            ButtonY.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonY.Location = new Point(757, 284);
            ButtonY.Margin = new Padding(4, 4, 4, 4);
            ButtonY.Name = "ButtonY";
            ButtonY.CenterText = true;
            ButtonY.Size = new Size(100, 100);
            ButtonY.TabIndex = 142;
            ButtonY.Text = "Y";
            ButtonY.Click += LetterButton_Click;
            // 
            // ButtonB
            // 
            ButtonB.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonB.Location = new Point(696, 499);
            ButtonB.Margin = new Padding(4, 4, 4, 4);
            ButtonB.Name = "ButtonB";
            ButtonB.CenterText = true;
            ButtonB.Size = new Size(100, 100);
            ButtonB.TabIndex = 141;
            ButtonB.Text = "B";
            ButtonB.Click += LetterButton_Click;
            // 
            // ButtonT
            // 
            ButtonT.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonT.Location = new Point(652, 284);
            ButtonT.Margin = new Padding(4, 4, 4, 4);
            ButtonT.Name = "ButtonT";
            ButtonT.CenterText = true;
            ButtonT.Size = new Size(100, 100);
            ButtonT.TabIndex = 140;
            ButtonT.Text = "T";
            ButtonT.Click += LetterButton_Click;
            // 
            // ButtonV
            // 
            ButtonV.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonV.Location = new Point(589, 499);
            ButtonV.Margin = new Padding(4, 4, 4, 4);
            ButtonV.Name = "ButtonV";
            ButtonV.CenterText = true;
            ButtonV.Size = new Size(100, 100);
            ButtonV.TabIndex = 139;
            ButtonV.Text = "V";
            ButtonV.Click += LetterButton_Click;
            // 
            // ButtonF
            // 
            ButtonF.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonF.Location = new Point(547, 391);
            ButtonF.Margin = new Padding(4, 4, 4, 4);
            ButtonF.Name = "ButtonF";
            ButtonF.CenterText = true;
            ButtonF.Size = new Size(100, 100);
            ButtonF.TabIndex = 138;
            ButtonF.Text = "F";
            ButtonF.Click += LetterButton_Click;
            // 
            // ButtonR
            // 
            ButtonR.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonR.Location = new Point(545, 284);
            ButtonR.Margin = new Padding(4, 4, 4, 4);
            ButtonR.Name = "ButtonR";
            ButtonR.CenterText = true;
            ButtonR.Size = new Size(100, 100);
            ButtonR.TabIndex = 137;
            ButtonR.Text = "R";
            ButtonR.Click += LetterButton_Click;
            // 
            // ButtonC
            // 
            ButtonC.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonC.Location = new Point(484, 499);
            ButtonC.Margin = new Padding(4, 4, 4, 4);
            ButtonC.Name = "ButtonC";
            ButtonC.CenterText = true;
            ButtonC.Size = new Size(100, 100);
            ButtonC.TabIndex = 136;
            ButtonC.Text = "C";
            ButtonC.Click += LetterButton_Click;
            // 
            // ButtonD
            // 
            ButtonD.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonD.Location = new Point(440, 391);
            ButtonD.Margin = new Padding(4, 4, 4, 4);
            ButtonD.Name = "ButtonD";
            ButtonD.CenterText = true;
            ButtonD.Size = new Size(100, 100);
            ButtonD.TabIndex = 135;
            ButtonD.Text = "D";
            ButtonD.Click += LetterButton_Click;
            // 
            // ButtonE
            // 
            ButtonE.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonE.Location = new Point(440, 284);
            ButtonE.Margin = new Padding(4, 4, 4, 4);
            ButtonE.Name = "ButtonE";
            ButtonE.CenterText = true;
            ButtonE.Size = new Size(100, 100);
            ButtonE.TabIndex = 134;
            ButtonE.Text = "E";
            ButtonE.Click += LetterButton_Click;
            // 
            // ButtonX
            // 
            ButtonX.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonX.Location = new Point(377, 499);
            ButtonX.Margin = new Padding(4, 4, 4, 4);
            ButtonX.Name = "ButtonX";
            ButtonX.CenterText = true;
            ButtonX.Size = new Size(100, 100);
            ButtonX.TabIndex = 133;
            ButtonX.Text = "X";
            ButtonX.Click += LetterButton_Click;
            // 
            // ButtonS
            // 
            ButtonS.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonS.Location = new Point(333, 391);
            ButtonS.Margin = new Padding(4, 4, 4, 4);
            ButtonS.Name = "ButtonS";
            ButtonS.CenterText = true;
            ButtonS.Size = new Size(100, 100);
            ButtonS.TabIndex = 132;
            ButtonS.Text = "S";
            ButtonS.Click += LetterButton_Click;
            // 
            // ButtonW
            // 
            ButtonW.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonW.Location = new Point(333, 284);
            ButtonW.Margin = new Padding(4, 4, 4, 4);
            ButtonW.Name = "ButtonW";
            ButtonW.CenterText = true;
            ButtonW.Size = new Size(100, 100);
            ButtonW.TabIndex = 131;
            ButtonW.Text = "W";
            ButtonW.Click += LetterButton_Click;
            // 
            // ButtonEnter2
            // 
            ButtonEnter2.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonEnter2.Location = new Point(1396, 391);
            ButtonEnter2.Margin = new Padding(4, 4, 4, 4);
            ButtonEnter2.Name = "ButtonEnter2";
            ButtonEnter2.CenterText = true;
            ButtonEnter2.Size = new Size(201, 100);
            ButtonEnter2.TabIndex = 130;
            ButtonEnter2.Text = "Enter";
            ButtonEnter2.Click += ButtonEnter_Click;
            // 
            // ButtonZ
            // 
            ButtonZ.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonZ.Location = new Point(272, 499);
            ButtonZ.Margin = new Padding(4, 4, 4, 4);
            ButtonZ.Name = "ButtonZ";
            ButtonZ.CenterText = true;
            ButtonZ.Size = new Size(100, 100);
            ButtonZ.TabIndex = 129;
            ButtonZ.Text = "Z";
            ButtonZ.Click += LetterButton_Click;
            // 
            // ButtonA
            // 
            ButtonA.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonA.Location = new Point(228, 391);
            ButtonA.Margin = new Padding(4, 4, 4, 4);
            ButtonA.Name = "ButtonA";
            ButtonA.CenterText = true;
            ButtonA.Size = new Size(100, 100);
            ButtonA.TabIndex = 128;
            ButtonA.Text = "A";
            ButtonA.Click += LetterButton_Click;
            // 
            // LabelCapsLocked
            // 
            LabelCapsLocked.AutoSize = true;
            LabelCapsLocked.BackColor = SystemColors.ControlLight;
            LabelCapsLocked.Font = new Font("Segoe UI", 4.5F);
            LabelCapsLocked.Location = new Point(36, 405);
            LabelCapsLocked.Margin = new Padding(4, 0, 4, 0);
            LabelCapsLocked.MinimumSize = new Size(29, 29);
            LabelCapsLocked.Name = "LabelCapsLocked";
            LabelCapsLocked.Visible = false;
            LabelCapsLocked.Size = new Size(29, 29);
            LabelCapsLocked.TabIndex = 127;
            // 
            // LabelCntrlLocked
            // 
            LabelCntrlLocked.AutoSize = true;
            LabelCntrlLocked.BackColor = SystemColors.ControlLight;
            LabelCntrlLocked.Font = new Font("Segoe UI", 4.5F);
            LabelCntrlLocked.Location = new Point(36, 620);
            LabelCntrlLocked.Margin = new Padding(4, 0, 4, 0);
            LabelCntrlLocked.MinimumSize = new Size(29, 29);
            LabelCntrlLocked.Name = "LabelCntrlLocked";
            LabelCntrlLocked.Visible = false;
            LabelCntrlLocked.Size = new Size(29, 29);
            LabelCntrlLocked.TabIndex = 125;
            // 
            // CheckBoxCntrlLocked
            // 
            CheckBoxCntrlLocked.AutoSize = false;
            CheckBoxCntrlLocked.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxCntrlLocked.Location = new Point(16, 604);
            CheckBoxCntrlLocked.Margin = new Padding(4, 4, 4, 4);
            CheckBoxCntrlLocked.MinimumSize = new Size(200, 100);
            CheckBoxCntrlLocked.Name = "CheckBoxCntrlLocked";
            CheckBoxCntrlLocked.Size = new Size(200, 100);
            CheckBoxCntrlLocked.TabIndex = 124;
            CheckBoxCntrlLocked.Text = "Ctrl";
            CheckBoxCntrlLocked.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxCntrlLocked.CheckedChanged += CheckBoxControlLocked_CheckedChanged;
            // 
            // LabelShiftLocked
            // 
            LabelShiftLocked.AutoSize = true;
            LabelShiftLocked.BackColor = SystemColors.ControlLight;
            LabelShiftLocked.Font = new Font("Segoe UI", 4.5F);
            LabelShiftLocked.Location = new Point(36, 516);
            LabelShiftLocked.Margin = new Padding(4, 0, 4, 0);
            LabelShiftLocked.MinimumSize = new Size(29, 29);
            LabelShiftLocked.Name = "LabelShiftLocked";
            LabelShiftLocked.Visible = false;
            LabelShiftLocked.Size = new Size(29, 29);
            LabelShiftLocked.TabIndex = 123;
            // 
            // CheckBoxShift
            // 
            CheckBoxShift.AutoSize = false;
            CheckBoxShift.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxShift.Location = new Point(16, 499);
            CheckBoxShift.Margin = new Padding(4, 4, 4, 4);
            CheckBoxShift.MinimumSize = new Size(249, 100);
            CheckBoxShift.Name = "CheckBoxShift";
            CheckBoxShift.Size = new Size(249, 100);
            CheckBoxShift.TabIndex = 122;
            CheckBoxShift.Text = "Shift";
            CheckBoxShift.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxShift.CheckedChanged += CheckBoxShift_CheckedChanged;
            // 
            // ButtonQ
            // 
            ButtonQ.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            ButtonQ.Location = new Point(228, 284);
            ButtonQ.Margin = new Padding(4, 4, 4, 4);
            ButtonQ.Name = "ButtonQ";
            ButtonQ.CenterText = true;
            ButtonQ.Size = new Size(100, 100);
            ButtonQ.TabIndex = 121;
            ButtonQ.Text = "Q";
            ButtonQ.Click += LetterButton_Click;
            // 
            // ButtonSpace
            // 
            ButtonSpace.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonSpace.Location = new Point(221, 604);
            ButtonSpace.Margin = new Padding(4, 4, 4, 4);
            ButtonSpace.Name = "ButtonSpace";
            ButtonSpace.CenterText = true;
            ButtonSpace.Size = new Size(745, 100);
            ButtonSpace.TabIndex = 120;
            ButtonSpace.Text = "Space";
            ButtonSpace.Click += ButtonSpace_Click;
            // 
            // ButtonSermonNotesClose
            // 
            ButtonSermonNotesClose.CenterText = true;
            ButtonSermonNotesClose.Font = new Font("Segoe UI", 15F, FontStyle.Bold, GraphicsUnit.Point, 0);
            ButtonSermonNotesClose.ForeColor = Color.White;
            ButtonSermonNotesClose.IsPrimary = true;
            ButtonSermonNotesClose.Location = new Point(1876, 708);
            ButtonSermonNotesClose.Margin = new Padding(4, 4, 4, 4);
            ButtonSermonNotesClose.Name = "ButtonSermonNotesClose";
            ButtonSermonNotesClose.Size = new Size(185, 60);
            ButtonSermonNotesClose.TabIndex = 203;
            ButtonSermonNotesClose.Text = "Close";
            ButtonSermonNotesClose.Click += ButtonSermonNotesClose_Click;
            // 
            // ButtonBreak
            // 
            ButtonBreak.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonBreak.Location = new Point(1644, 72);
            ButtonBreak.Margin = new Padding(4, 4, 4, 4);
            ButtonBreak.Name = "ButtonBreak";
            ButtonBreak.CenterText = true;
            ButtonBreak.Size = new Size(205, 100);
            ButtonBreak.TabIndex = 204;
            ButtonBreak.Text = "Break";
            ButtonBreak.Click += ButtonBreak_Click;
            // 
            // ButtonHome
            // 
            ButtonHome.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonHome.Location = new Point(228, 72);
            ButtonHome.Margin = new Padding(4, 4, 4, 4);
            ButtonHome.Name = "ButtonHome";
            ButtonHome.CenterText = true;
            ButtonHome.Size = new Size(205, 100);
            ButtonHome.TabIndex = 205;
            ButtonHome.Text = "Home";
            ButtonHome.Click += ButtonHome_Click;
            // 
            // ButtonEnd
            // 
            ButtonEnd.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonEnd.Location = new Point(440, 72);
            ButtonEnd.Margin = new Padding(4, 4, 4, 4);
            ButtonEnd.Name = "ButtonEnd";
            ButtonEnd.CenterText = true;
            ButtonEnd.Size = new Size(205, 100);
            ButtonEnd.TabIndex = 206;
            ButtonEnd.Text = "End";
            ButtonEnd.Click += ButtonEnd_Click;
            // 
            // ButtonClear
            // 
            ButtonClear.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonClear.Location = new Point(16, 72);
            ButtonClear.Margin = new Padding(4, 4, 4, 4);
            ButtonClear.Name = "ButtonClear";
            ButtonClear.CenterText = true;
            ButtonClear.Size = new Size(205, 100);
            ButtonClear.TabIndex = 207;
            ButtonClear.Text = "Clear";
            ButtonClear.Click += ButtonClear_Click;
            // 
            // ButtonPageUp
            // 
            ButtonPageUp.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonPageUp.Location = new Point(1183, 72);
            ButtonPageUp.Margin = new Padding(4, 4, 4, 4);
            ButtonPageUp.Name = "ButtonPageUp";
            ButtonPageUp.CenterText = true;
            ButtonPageUp.Size = new Size(205, 100);
            ButtonPageUp.TabIndex = 210;
            ButtonPageUp.Text = "Page Up";
            ButtonPageUp.Click += ButtonPageUp_Click;
            // 
            // ButtonDelete
            // 
            ButtonDelete.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonDelete.Location = new Point(969, 72);
            ButtonDelete.Margin = new Padding(4, 4, 4, 4);
            ButtonDelete.Name = "ButtonDelete";
            ButtonDelete.CenterText = true;
            ButtonDelete.Size = new Size(205, 100);
            ButtonDelete.TabIndex = 209;
            ButtonDelete.Text = "Delete";
            ButtonDelete.Click += ButtonDelete_Click;
            // 
            // ButtonInsert
            // 
            ButtonInsert.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonInsert.Location = new Point(757, 72);
            ButtonInsert.Margin = new Padding(4, 4, 4, 4);
            ButtonInsert.Name = "ButtonInsert";
            ButtonInsert.CenterText = true;
            ButtonInsert.Size = new Size(205, 100);
            ButtonInsert.TabIndex = 208;
            ButtonInsert.Text = "Insert";
            ButtonInsert.Click += ButtonInsert_Click;
            // 
            // ButtonPageDown
            // 
            ButtonPageDown.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonPageDown.Location = new Point(1393, 72);
            ButtonPageDown.Margin = new Padding(4, 4, 4, 4);
            ButtonPageDown.Name = "ButtonPageDown";
            ButtonPageDown.CenterText = true;
            ButtonPageDown.Size = new Size(204, 100);
            ButtonPageDown.TabIndex = 211;
            ButtonPageDown.Text = "Page Down";
            ButtonPageDown.Click += ButtonPageDown_Click;
            // 
            // ButtonPrint
            // 
            ButtonPrint.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            ButtonPrint.Location = new Point(1856, 72);
            ButtonPrint.Margin = new Padding(4, 4, 4, 4);
            ButtonPrint.Name = "ButtonPrint";
            ButtonPrint.CenterText = true;
            ButtonPrint.Size = new Size(205, 100);
            ButtonPrint.TabIndex = 212;
            ButtonPrint.Text = "Print";
            ButtonPrint.Click += ButtonPrint_Click;
            // 
            // CheckBoxCapsLocked
            // 
            CheckBoxCapsLocked.AutoSize = false;
            CheckBoxCapsLocked.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxCapsLocked.Location = new Point(16, 391);
            CheckBoxCapsLocked.Margin = new Padding(4, 4, 4, 4);
            CheckBoxCapsLocked.MinimumSize = new Size(200, 100);
            CheckBoxCapsLocked.Name = "CheckBoxCapsLocked";
            CheckBoxCapsLocked.Size = new Size(200, 100);
            CheckBoxCapsLocked.TabIndex = 213;
            CheckBoxCapsLocked.Text = "Caps Lock";
            CheckBoxCapsLocked.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxCapsLocked.CheckedChanged += CheckBoxCapsLocked_CheckedChanged;
            // 
            // LabelUseVoiceLock
            // 
            LabelUseVoiceLock.AutoSize = true;
            LabelUseVoiceLock.BackColor = Color.Red;
            LabelUseVoiceLock.BorderStyle = BorderStyle.FixedSingle;
            LabelUseVoiceLock.Font = new Font("Microsoft Sans Serif", 4.5F, FontStyle.Bold);
            LabelUseVoiceLock.Location = new Point(1708, 709);
            LabelUseVoiceLock.Margin = new Padding(4, 0, 4, 0);
            LabelUseVoiceLock.MinimumSize = new Size(125, 14);
            LabelUseVoiceLock.Name = "LabelUseVoiceLock";
            LabelUseVoiceLock.Size = new Size(125, 14);
            LabelUseVoiceLock.TabIndex = 215;
            LabelUseVoiceLock.Visible = false;
            // 
            // CheckBoxUseVoice
            // 
            CheckBoxUseVoice.AutoSize = false;
            CheckBoxUseVoice.Font = new Font("Microsoft Sans Serif", 15.1875F, FontStyle.Bold);
            CheckBoxUseVoice.ForeColor = Color.White;
            CheckBoxUseVoice.Location = new Point(1631, 708);
            CheckBoxUseVoice.Margin = new Padding(4, 4, 4, 4);
            CheckBoxUseVoice.MinimumSize = new Size(160, 60);
            CheckBoxUseVoice.Name = "CheckBoxUseVoice";
            CheckBoxUseVoice.Size = new Size(230, 60);
            CheckBoxUseVoice.TabIndex = 214;
            CheckBoxUseVoice.TabStop = false;
            CheckBoxUseVoice.Text = "Use Voice";
            CheckBoxUseVoice.TextAlign = ContentAlignment.MiddleCenter;
            CheckBoxUseVoice.CheckedChanged += CheckBoxUseVoice_CheckedChanged;
            // 
            // ButtonMic
            // 
            ButtonMic.BackColor = PrineZo.UI.RockTheme.Header;
            ButtonMic.CenterText = true;
            ButtonMic.FlatStyle = FlatStyle.Flat;
            ButtonMic.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
            ButtonMic.ForeColor = PrineZo.UI.RockTheme.Header;
            ButtonMic.IsLight = true;
            ButtonMic.Location = new Point(1455, 708);
            ButtonMic.Margin = new Padding(4, 4, 4, 4);
            ButtonMic.Name = "ButtonMic";
            ButtonMic.Size = new Size(160, 60);
            ButtonMic.TabIndex = 216;
            ButtonMic.TabStop = false;
            ButtonMic.Text = "Mic";
            ButtonMic.UseVisualStyleBackColor = false;
            ButtonMic.Click += ButtonMic_Click;
            // Header band carrying the brand mark and a LabelPageTitle the localiser
            // stamps over. The below-band keys stay at their design-time positions.
            RockHeaderBar = new PrineZo.UI.RockHeaderBar();
            LabelBrand = new Label();
            LabelPageTitle = new Label();
            RockHeaderBar.Name = "RockHeaderBar";
            RockHeaderBar.Size = new Size(2075, 64);
            RockHeaderBar.BackColor = PrineZo.UI.RockTheme.Header;
            RockHeaderBar.Dock = DockStyle.Top;
            RockHeaderBar.TabIndex = 0;
            RockHeaderBar.Controls.Add(LabelBrand);
            RockHeaderBar.Controls.Add(LabelPageTitle);
            LabelBrand.Name = "LabelBrand";
            LabelBrand.Text = "LorleVel™";
            LabelBrand.BackColor = PrineZo.UI.RockTheme.Header;
            LabelBrand.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelBrand.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelBrand.TextAlign = ContentAlignment.MiddleLeft;
            LabelBrand.Location = new Point(20, 16);
            LabelBrand.Size = new Size(320, 32);
            LabelPageTitle.Name = "LabelPageTitle";
            LabelPageTitle.Text = "Keyboard";
            LabelPageTitle.BackColor = PrineZo.UI.RockTheme.Header;
            LabelPageTitle.ForeColor = PrineZo.UI.RockTheme.HeaderText;
            LabelPageTitle.Font = new Font("Segoe UI Semibold", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
            LabelPageTitle.TextAlign = ContentAlignment.MiddleRight;
            LabelPageTitle.Location = new Point(360, 14);
            LabelPageTitle.Size = new Size(1690, 36);
            // 
            // FormVirtualKeyboard
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(2075, 781);
            BackColor = PrineZo.UI.RockTheme.Page;
            Controls.Add(RockHeaderBar);
            Controls.Add(LabelUseVoiceLock);
            Controls.Add(CheckBoxUseVoice);
            Controls.Add(ButtonMic);
            Controls.Add(ButtonPrint);
            Controls.Add(ButtonPageDown);
            Controls.Add(ButtonPageUp);
            Controls.Add(ButtonDelete);
            Controls.Add(ButtonInsert);
            Controls.Add(ButtonClear);
            Controls.Add(ButtonEnd);
            Controls.Add(ButtonHome);
            Controls.Add(ButtonBreak);
            Controls.Add(ButtonSermonNotesClose);
            Controls.Add(ButtonEscape);
            Controls.Add(ButtonMinus);
            Controls.Add(ButtonPlus);
            Controls.Add(ButtonEnter1);
            Controls.Add(ButtonZero);
            Controls.Add(LabelShiftLocked2);
            Controls.Add(ButtonO);
            Controls.Add(ButtonBackSlash);
            Controls.Add(ButtonEquals);
            Controls.Add(ButtonHyphen);
            Controls.Add(ButtonMultiply);
            Controls.Add(ButtonDivide);
            Controls.Add(ButtonRightParen);
            Controls.Add(ButtonLeftParen);
            Controls.Add(ButtonAsteric);
            Controls.Add(ButtonAmperstand);
            Controls.Add(ButtonCarrot);
            Controls.Add(ButtonPercent);
            Controls.Add(ButtonDollarSign);
            Controls.Add(ButtonPoundSign);
            Controls.Add(ButtonAtSign);
            Controls.Add(ButtonExclamation);
            Controls.Add(ButtonTilde);
            Controls.Add(ButtonThree);
            Controls.Add(ButtonTwo);
            Controls.Add(ButtonOne);
            Controls.Add(ButtonSix);
            Controls.Add(ButtonFive);
            Controls.Add(ButtonFour);
            Controls.Add(ButtonDecimalpoint);
            Controls.Add(ButtonNine);
            Controls.Add(ButtonEight);
            Controls.Add(ButtonSeven);
            Controls.Add(ButtonSingleQuote);
            Controls.Add(ButtonSemicolon);
            Controls.Add(ButtonL);
            Controls.Add(ButtonK);
            Controls.Add(ButtonJ);
            Controls.Add(ButtonH);
            Controls.Add(ButtonG);
            Controls.Add(ButtonBkSpc);
            Controls.Add(ButtonDownArrow);
            Controls.Add(ButtonUpArrow);
            Controls.Add(ButtonRightArrow);
            Controls.Add(ButtonLeftArrow);
            Controls.Add(LabelCntrlLocked2);
            Controls.Add(CheckBoxCntrlLocked2);
            Controls.Add(CheckBoxShift2);
            Controls.Add(ButtonTab);
            Controls.Add(ButtonRightBracket);
            Controls.Add(ButtonForwardSlash);
            Controls.Add(ButtonLeftBracket);
            Controls.Add(ButtonPeriod);
            Controls.Add(ButtonP);
            Controls.Add(ButtonComma);
            Controls.Add(ButtonI);
            Controls.Add(ButtonM);
            Controls.Add(ButtonU);
            Controls.Add(ButtonN);
            Controls.Add(ButtonY);
            Controls.Add(ButtonB);
            Controls.Add(ButtonT);
            Controls.Add(ButtonV);
            Controls.Add(ButtonF);
            Controls.Add(ButtonR);
            Controls.Add(ButtonC);
            Controls.Add(ButtonD);
            Controls.Add(ButtonE);
            Controls.Add(ButtonX);
            Controls.Add(ButtonS);
            Controls.Add(ButtonW);
            Controls.Add(ButtonEnter2);
            Controls.Add(ButtonZ);
            Controls.Add(ButtonA);
            Controls.Add(LabelCapsLocked);
            Controls.Add(LabelCntrlLocked);
            Controls.Add(CheckBoxCntrlLocked);
            Controls.Add(LabelShiftLocked);
            Controls.Add(CheckBoxShift);
            Controls.Add(ButtonQ);
            Controls.Add(ButtonSpace);
            Controls.Add(CheckBoxCapsLocked);
            Margin = new Padding(4, 4, 4, 4);
            Name = "FormVirtualKeyboard";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowIcon = false;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Keyboard";
            ResumeLayout(false);
            PerformLayout();
        }

        private PrineZo.UI.RockHeaderBar RockHeaderBar;
        private Label LabelBrand;
        private Label LabelPageTitle;
        private PrineZo.UI.RockPillButton ButtonEscape;
        private PrineZo.UI.RockPillButton ButtonMinus;
        private PrineZo.UI.RockPillButton ButtonPlus;
        private PrineZo.UI.RockPillButton ButtonEnter1;
        private PrineZo.UI.RockPillButton ButtonZero;
        private Label LabelShiftLocked2;
        private PrineZo.UI.RockPillButton ButtonO;
        private PrineZo.UI.RockPillButton ButtonBackSlash;
        private PrineZo.UI.RockPillButton ButtonEquals;
        private PrineZo.UI.RockPillButton ButtonHyphen;
        private PrineZo.UI.RockPillButton ButtonMultiply;
        private PrineZo.UI.RockPillButton ButtonDivide;
        private PrineZo.UI.RockPillButton ButtonRightParen;
        private PrineZo.UI.RockPillButton ButtonLeftParen;
        private PrineZo.UI.RockPillButton ButtonAsteric;
        private PrineZo.UI.RockPillButton ButtonAmperstand;
        private PrineZo.UI.RockPillButton ButtonCarrot;
        private PrineZo.UI.RockPillButton ButtonPercent;
        private PrineZo.UI.RockPillButton ButtonDollarSign;
        private PrineZo.UI.RockPillButton ButtonPoundSign;
        private PrineZo.UI.RockPillButton ButtonAtSign;
        private PrineZo.UI.RockPillButton ButtonExclamation;
        private PrineZo.UI.RockPillButton ButtonTilde;
        private PrineZo.UI.RockPillButton ButtonThree;
        private PrineZo.UI.RockPillButton ButtonTwo;
        private PrineZo.UI.RockPillButton ButtonOne;
        private PrineZo.UI.RockPillButton ButtonSix;
        private PrineZo.UI.RockPillButton ButtonFive;
        private PrineZo.UI.RockPillButton ButtonFour;
        private PrineZo.UI.RockPillButton ButtonDecimalpoint;
        private PrineZo.UI.RockPillButton ButtonNine;
        private PrineZo.UI.RockPillButton ButtonEight;
        private PrineZo.UI.RockPillButton ButtonSeven;
        private PrineZo.UI.RockPillButton ButtonSingleQuote;
        private PrineZo.UI.RockPillButton ButtonSemicolon;
        private PrineZo.UI.RockPillButton ButtonL;
        private PrineZo.UI.RockPillButton ButtonK;
        private PrineZo.UI.RockPillButton ButtonJ;
        private PrineZo.UI.RockPillButton ButtonH;
        private PrineZo.UI.RockPillButton ButtonG;
        private PrineZo.UI.RockPillButton ButtonBkSpc;
        private PrineZo.UI.RockPillButton ButtonDownArrow;
        private PrineZo.UI.RockPillButton ButtonUpArrow;
        private PrineZo.UI.RockPillButton ButtonRightArrow;
        private PrineZo.UI.RockPillButton ButtonLeftArrow;
        private Label LabelCntrlLocked2;
        private PrineZo.UI.RockToggle CheckBoxCntrlLocked2;
        private PrineZo.UI.RockToggle CheckBoxShift2;
        private PrineZo.UI.RockPillButton ButtonTab;
        private PrineZo.UI.RockPillButton ButtonRightBracket;
        private PrineZo.UI.RockPillButton ButtonForwardSlash;
        private PrineZo.UI.RockPillButton ButtonLeftBracket;
        private PrineZo.UI.RockPillButton ButtonPeriod;
        private PrineZo.UI.RockPillButton ButtonP;
        private PrineZo.UI.RockPillButton ButtonComma;
        private PrineZo.UI.RockPillButton ButtonI;
        private PrineZo.UI.RockPillButton ButtonM;
        private PrineZo.UI.RockPillButton ButtonU;
        private PrineZo.UI.RockPillButton ButtonN;
        private PrineZo.UI.RockPillButton ButtonY;
        private PrineZo.UI.RockPillButton ButtonB;
        private PrineZo.UI.RockPillButton ButtonT;
        private PrineZo.UI.RockPillButton ButtonV;
        private PrineZo.UI.RockPillButton ButtonF;
        private PrineZo.UI.RockPillButton ButtonR;
        private PrineZo.UI.RockPillButton ButtonC;
        private PrineZo.UI.RockPillButton ButtonD;
        private PrineZo.UI.RockPillButton ButtonE;
        private PrineZo.UI.RockPillButton ButtonX;
        private PrineZo.UI.RockPillButton ButtonS;
        private PrineZo.UI.RockPillButton ButtonW;
        private PrineZo.UI.RockPillButton ButtonEnter2;
        private PrineZo.UI.RockPillButton ButtonZ;
        private PrineZo.UI.RockPillButton ButtonA;
        private Label LabelCapsLocked;
        private Label LabelCntrlLocked;
        private PrineZo.UI.RockToggle CheckBoxCntrlLocked;
        private Label LabelShiftLocked;
        private PrineZo.UI.RockToggle CheckBoxShift;
        private PrineZo.UI.RockPillButton ButtonQ;
        private PrineZo.UI.RockPillButton ButtonSpace;
        private PrineZo.UI.RockPillButton ButtonSermonNotesClose;
        private PrineZo.UI.RockPillButton ButtonBreak;
        private PrineZo.UI.RockPillButton ButtonHome;
        private PrineZo.UI.RockPillButton ButtonEnd;
        private PrineZo.UI.RockPillButton ButtonClear;
        private PrineZo.UI.RockPillButton ButtonPageUp;
        private PrineZo.UI.RockPillButton ButtonDelete;
        private PrineZo.UI.RockPillButton ButtonInsert;
        private PrineZo.UI.RockPillButton ButtonPageDown;
        private PrineZo.UI.RockPillButton ButtonPrint;
        private PrineZo.UI.RockToggle CheckBoxCapsLocked;
        private Label LabelUseVoiceLock;
        private PrineZo.UI.RockToggle CheckBoxUseVoice;
        private PrineZo.UI.RockPillButton ButtonMic;
    }

    
}
