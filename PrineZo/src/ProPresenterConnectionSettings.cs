/*
 * Reads and writes the ProPresenter host and port through the application settings store,
 * normalizing both on read and on save, so callers get a host that is never blank and a port in
 * range. Reads fall back to the defaults when the settings lookup throws, and Save normalizes the
 * values before persisting them.
 */
namespace PrineZo;

/// <summary>Persist ProPresenter network settings.</summary>
public static class ProPresenterConnectionSettings
{
    public const string DefaultHost="127.0.0.1";
    public const int DefaultPort=1025;

    /// <summary>
    /// Any exception from the settings store yields DefaultHost; a blank stored value also yields
    /// DefaultHost, through NormalizeHost.
    /// </summary>
    public static string Host()
    {
        try{return NormalizeHost(PrineZo.Properties.Settings.Default.ProPresenterHost);}
        catch(Exception){return DefaultHost;}
    }

    public static int Port()
    {
        try{return NormalizePort(PrineZo.Properties.Settings.Default.ProPresenterPort,DefaultPort);}
        catch(Exception){return DefaultPort;}
    }

    public static void Save(string host,int port)
    {
        PrineZo.Properties.Settings.Default.ProPresenterHost=NormalizeHost(host);
        PrineZo.Properties.Settings.Default.ProPresenterPort=NormalizePort(port,DefaultPort);
        PrineZo.Properties.Settings.Default.Save();
    }

    public static string NormalizeHost(string host)
    {
        string value=(host??"").Trim();
        if(value.StartsWith("http://",StringComparison.OrdinalIgnoreCase))value=value.Substring("http://".Length);
        else if(value.StartsWith("https://",StringComparison.OrdinalIgnoreCase))value=value.Substring("https://".Length);
        int slash=value.IndexOf('/'); if(slash>=0)value=value.Substring(0,slash);
        // A port is stripped only when there is exactly one colon, so a value with several colons
        // is kept whole.
        if(value.Count(c=>c==':')==1)value=value.Split(':')[0];
        value=value.Trim();
        return value.Length==0?DefaultHost:value;
    }

    /// <summary>
    /// Accepts 1 to 65535; 0 or 70000 returns the fallback.
    /// </summary>
    public static int NormalizePort(int port,int fallback)=> port<1||port>65535?fallback:port;
}
