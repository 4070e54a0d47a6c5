using System;
using System.Windows.Forms;

namespace PrineZo
{
	/// <summary>
	/// One connected monitor, as the wall calendar sees it. <see cref="Id"/> identifies the
	/// monitor; the hardware facts (friendly name, resolution, which port it is plugged
	/// into) are what tell two physically identical monitors apart to an operator.
	/// </summary>
	public sealed class WallDisplay
	{
		public int Number { get; init; }
		/// <summary>
		/// Text members default to empty rather than null, so ListText and Caption can trim them
		/// without null checks.
		/// </summary>
		public string Id { get; init; } = "";
		public string FriendlyName { get; init; } = "";
		public string Resolution { get; init; } = "";
		public bool Primary { get; init; }
		public string Port { get; init; } = "";
		public Screen Screen { get; init; }

		/// <summary>Everything the operator needs to pick the right panel, e.g. "Display 1    Dell U2419H    1920 x 1080    primary  DisplayPort 1".</summary>
		public string ListText
		{
			get
			{
				string name = string.IsNullOrWhiteSpace(FriendlyName) ? "Monitor" : FriendlyName.Trim();
				string role = Primary ? "primary  " : "";
				string port = string.IsNullOrWhiteSpace(Port) ? "" : Port.Trim() + "  ";
				// The final Trim drops the trailing spaces left when the role and port are empty.
				return $"Display {Number}    {name}    {Resolution}    {role}{port}".Trim();
			}
		}

		/// <summary>The monitor's name and port alone— e.g. "Dell U2419H  DisplayPort 1"— for the on-screen caption.</summary>
		public string Caption
		{
			get
			{
				string name = string.IsNullOrWhiteSpace(FriendlyName) ? "Monitor" : FriendlyName.Trim();
				// A blank port gives the name alone, with no trailing spaces.
				return string.IsNullOrWhiteSpace(Port) ? name : name + "  " + Port.Trim();
			}
		}
	}
}
