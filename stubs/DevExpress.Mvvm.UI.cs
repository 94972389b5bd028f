// Stand-in for DevExpress MVVM's view locator contract (DevExpress MVVM is not served by the registry):
// only the members that SingleInstanceViewLocator implements.
using System;

namespace DevExpress.Mvvm.UI
{
    public interface IViewLocator
    {
        object ResolveView(string name);
        Type ResolveViewType(string name);
        string GetViewTypeName(Type type);
    }
}
