/*
 * Contract for views given their data object through SetDataContext.
 */
namespace SRF.UI.Layout
{
    public interface IVirtualView
    {
        void SetDataContext(object data);
    }
}
