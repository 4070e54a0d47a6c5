namespace PrineZo
{
    public partial class FormApplicationSettings
    {
        /// <summary>Stores one value in the program's saved settings under its setting name.</summary>
        static void PutSetting(string name, object value)
        {
            Properties.Settings.Default[name] = value;
        }
    }
}
