namespace ExportCSV.Classes
{
    /// <summary>
    /// Pages import this namespace with a using directive and use nothing from it. A namespace
    /// without a type is not compiled into App_Code, and the directive would then not compile.
    /// </summary>
    internal static class ExportCSVClassesNamespace
    {
    }
}
