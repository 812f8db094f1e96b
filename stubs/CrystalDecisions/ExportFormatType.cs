// Stand-in for Crystal Reports (CrystalDecisions.Shared), a report renderer that cannot be had here.
// Only the export formats the pages ask for.

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        Excel,
        PortableDocFormat
    }
}
