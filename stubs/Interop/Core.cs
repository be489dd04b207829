// Stand-in for the Office core interop types that the add-in's ribbon uses.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI { }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public enum MsoContactCardAddressType { msoContactCardAddressTypeOutlook = 1 }

    public interface IMsoContactCard
    {
        string Address { get; }
        MsoContactCardAddressType AddressType { get; }
    }
}
