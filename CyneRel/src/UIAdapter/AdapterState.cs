/*
 * Holds paging state for a list adapter: the count of new items, the list action, and whether more
 * items can be loaded, which defaults to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using TalbeVo;
using NetDefine;
using Utils;
using System.Windows.Threading;
using CyneRel.Model;
using ImageTools;
using ImageTools.Controls;
using System.Windows.Resources;

using System.Xml.Serialization;


namespace CyneRel.UIAdapter
{
    public class AdapterState
    {
        public int newCount;
        public ListAct act;
        public bool ifHasMore = true;
    }
}
