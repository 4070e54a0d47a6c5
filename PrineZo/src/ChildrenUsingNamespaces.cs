// Namespaces the children, classes and care files name in a using directive but that hold no
// type of their own in this source; declared so those directives resolve.
namespace PrineZo.Classes { }
namespace PrineZo.Speech { }
namespace PrineZo.Media { }
namespace PrineZo.Services.Rock.ExtendedApis { }
namespace PrineZo.Data { }
