// STAND-IN for Microsoft.Office.Interop.Excel, which NuGet does not serve: one part of the page imports the
// namespace under an alias and uses nothing of it.
namespace Microsoft.Office.Interop.Excel { }
