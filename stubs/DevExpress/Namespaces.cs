// Stand-in for the DevExpress ASP.NET web controls: namespaces that the pages only name in `using`
// lines. Each needs one type so that the `using` compiles; nothing in them is called.

namespace DevExpress.Data
{
    internal sealed class NamespaceAnchor
    {
    }
}

namespace DevExpress.Data.Filtering
{
    internal sealed class NamespaceAnchor
    {
    }
}

namespace DevExpress.Data.Linq
{
    internal sealed class NamespaceAnchor
    {
    }
}

namespace DevExpress.Data.Linq.Helpers
{
    internal sealed class NamespaceAnchor
    {
    }
}

namespace DevExpress.Web.ASPxMenu
{
    internal sealed class NamespaceAnchor
    {
    }
}

namespace DevExpress.Web.ASPxTreeList
{
    internal sealed class NamespaceAnchor
    {
    }
}
