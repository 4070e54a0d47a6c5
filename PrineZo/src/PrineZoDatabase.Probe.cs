using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// One quiet try at the church database, for the reconnect window: Reached when it answers
        /// "SELECT 1", Down when the server cannot be reached (the failures DatabaseUnreachable
        /// counts as a dropped connection), Other for anything else, such as a refused sign-in.
        /// Never shows a dialog; the failure is handed back in <paramref name="error"/>.
        /// </summary>
        internal static ChurchProbeResult ProbeChurchDatabase(string prepared, out System.Exception error)
        {
            error = null;
            if (string.IsNullOrWhiteSpace(prepared) || !TestRun.AllowsOpen(prepared))
            {
                return ChurchProbeResult.Other;
            }
            try
            {
                // A fresh session, so a pooled one broken by the outage is not handed back.
                ClearPreparedPool(prepared);
                using (MySqlConnection connection = TestRun.OpenConnection(prepared))
                {
                    connection.Open();
                    using (MySqlCommand probe = new MySqlCommand("SELECT 1", connection))
                    {
                        probe.ExecuteScalar();
                    }
                }
                DatabaseUnreachable.NoteReachable();
                return ChurchProbeResult.Reached;
            }
            catch (MySqlException ex) when (DatabaseUnreachable.Is(ex))
            {
                error = ex;
                return ChurchProbeResult.Down;
            }
            catch (System.Exception ex) when (ex is System.IO.IOException
                                                || ex is System.Net.Sockets.SocketException
                                                || ex is System.TimeoutException)
            {
                error = ex;
                return ChurchProbeResult.Down;
            }
            catch (System.Exception ex)
            {
                error = ex;
                return ChurchProbeResult.Other;
            }
        }
    }
}
