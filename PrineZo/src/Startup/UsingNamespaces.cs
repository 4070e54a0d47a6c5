// Namespaces the start-up, main-menu and database files name in a using directive but that hold
// no type of their own in this source; declared so those directives resolve.
namespace PrineZo.Jobs { }
namespace PrineZo.Helpers { }
namespace PrineZo.Kioskification.UI { }
namespace PrineZo.KioskSetup { }
namespace PrineZo.UI.Presentation.Models { }
namespace PrineZo.Cms.Hosted { }
namespace PrineZo.Reporting { }
namespace PrineZo.Forms.Rendering { }
namespace PrineZo.DataAccess { }
namespace PrineZo.Security.UI { }
namespace PrineZo.Infrastructure.Syvolix { }
namespace PrineZo.Notifications { }
namespace PrineZo.UI.Controls { }
namespace LorleVel.Shared { }
namespace PrineZo.Models { }
namespace PrineZo.Support { }
namespace PrineZo.Modules.Videos.ViewModels { }
namespace PrineZo_2026.CustomScripts.ExtendedMethods { }
namespace PrineZo_Resources { }
namespace Serve.Logs { }
namespace Serve.Sql { }
namespace TestBasedWindowsFormsUI.sqlConnectorLib { }
