/*
 * Hosts the new-function wizard page: it binds a NewFunctionWizardViewModel that navigates through
 * the root frame, and the Next button moves pictureView forward one step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using CyneRel.ViewModel;
using JalvabexUI.Sevices;

namespace CyneRel.View
{
	public partial class NewFunctionWizardView : PhoneApplicationPage
	{
		public NewFunctionWizardView()
		{
			InitializeComponent();
			this.DataContext = new NewFunctionWizardViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
		}

		private void btnNext_Click(object sender, RoutedEventArgs e)
		{
			this.pictureView.ScrollNext();
		}
	}
}
