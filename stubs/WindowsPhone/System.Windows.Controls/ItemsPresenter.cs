// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ItemsPresenter.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    /// <summary>Shows the items panel of its ItemsControl.</summary>
    public sealed partial class ItemsPresenter : FrameworkElement
    {
        internal ItemsControl Owner { get; set; }

        internal override void OnTemplatedParentAssigned()
        {
            var owner = TemplatedParent as ItemsControl;
            if (owner == null) return;
            Owner = owner;
            AttachChild(owner.ItemsHost);
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (Owner == null) return new UIElement[0];
                var host = Owner.ItemsHost;
                if (host.VisualParent == null) AttachChild(host);
                return host.VisualParent == this ? new UIElement[] { host } : new UIElement[0];
            }
        }
    }
}
