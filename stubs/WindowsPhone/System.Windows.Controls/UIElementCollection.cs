// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.UIElementCollection.
namespace System.Windows.Controls
{
    /// <summary>The children of a panel: adding puts the element into the tree under the panel.</summary>
    public sealed partial class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        readonly UIElement owner;
        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        internal override void OnAdded(UIElement item, int index) { owner.AttachChild(item); }
        internal override void OnRemoved(UIElement item, int index) { owner.DetachChild(item); }
    }
}
