/*
 * Diagnostics page for choosing the server address used by NetEngine. On first load it fills a
 * list from the engine's saved servers and shows the current one. The user can tap an entry to
 * make it current, add a new address, or delete entries; adding and deleting save the whole list
 * back through a new NetEngine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using TalbeVo;
namespace CyneRel.View
{
    public partial class DiagnosticsView : PhoneApplicationPage
    {
        bool isLoaded = false;
        ObservableCollection<string> list = new ObservableCollection<string>();
        public DiagnosticsView()
        {
            InitializeComponent();

            Loaded += DiagnosticsView_Loaded;
        }

        private void DiagnosticsView_Loaded(object sender, RoutedEventArgs e)
        {
            // Guards against Loaded firing more than once, so the list is built and bound only on
            // the first load.
            if (!isLoaded)
            {
                isLoaded = true;
                NetEngine engine = new NetEngine();
                list = new ObservableCollection<string>(engine.GetServerList());
                lbServer.ItemsSource = list;
                tbCurrent.Text = engine.ServerUrl;
                // IndexOf returns -1 when the current address is not in the saved list, leaving
                // nothing selected.
                lbServer.SelectedIndex = list.IndexOf(engine.ServerUrl);
            }
        }

        private void Delete_Server_Clicked(object sender, RoutedEventArgs e)
        {
            // At least one server must remain, so there is always an entry to fall back on below.
            if (list.Count == 1)
            {
                MessageBox.Show("不能全部删掉哦，亲");
                return;
            }
            
            Button button = sender as Button;
            if (button != null)
            {
                object obj = button.DataContext;
                if (obj != null)
                {
                    list.Remove(obj.ToString());
                }

                NetEngine engine = new NetEngine();

                // If the deleted address was current, the first remaining entry becomes current.
                if (engine.ServerUrl == obj.ToString())
                {
                    engine.ServerUrl = list[0];
                }
                tbCurrent.Text = engine.ServerUrl;
                engine.SaveServerList(list.ToList());
            }

        }

        private void Select_Server_Clicked(object sender, System.Windows.Input.GestureEventArgs e)
        {
            TextBlock button = sender as TextBlock;
            if (button != null)
            {
                object obj = button.DataContext;
                if (obj != null)
                {
                    NetEngine engine = new NetEngine();
                    // Selecting changes only the current address; the saved list is not rewritten.
                    engine.ServerUrl = obj.ToString();
                    tbCurrent.Text = engine.ServerUrl;
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tbIp.Text))
            {
                MessageBox.Show("请输入服务器地址");
                return;
            }

            NetEngine engine = new NetEngine();
            engine.ServerUrl = tbIp.Text;
            // No duplicate check is made, so adding an address already listed shows it twice.
            list.Add(tbIp.Text);
            tbCurrent.Text = engine.ServerUrl;
            engine.SaveServerList(list.ToList());
        }

    }
}
