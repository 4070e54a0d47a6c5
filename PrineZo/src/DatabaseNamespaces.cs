// Namespaces the files name in their usings (`using Database;`, `using PrineZo.Database;`,
// `using PrineZo.Localization;`); the types they use from them live in the PrineZo namespace.
namespace Database { }
namespace PrineZo.Database { }
namespace PrineZo.Localization { }
