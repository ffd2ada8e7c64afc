// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.VisualStateManager.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace System.Windows
{
    /// <summary>Going to a state records it in its group (CurrentState) and runs its storyboard, which completes at once.</summary>
    public partial class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), new PropertyMetadata(null));

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            var list = (IList)obj.GetValue(VisualStateGroupsProperty);
            if (list == null) { list = new List<VisualStateGroup>(); obj.SetValue(VisualStateGroupsProperty, list); }
            return list;
        }

        /// <summary>
        /// The useTransitions argument is ignored, while Silverlight plays the group's matching
        /// VisualTransitions when it is true.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            var root = control.TemplateRoot as FrameworkElement;
            var uc = control as UserControl;
            var content = uc != null ? uc.Content as FrameworkElement : null;
            foreach (var fe in new[] { root, content, control }.Where(x => x != null))
                foreach (var g in GetVisualStateGroups(fe).OfType<VisualStateGroup>())
                {
                    var state = g.States.OfType<VisualState>().FirstOrDefault(s => s.Name == stateName);
                    if (state != null) { g.GoTo(state, control); return true; }
                }
            return false;
        }
    }
}
