using System.Collections;
using System.Linq;
using MahApps.Metro.Controls.Tree;
using OpenHardwareMonitor.GUI;

namespace PCSteward
{
    /// <summary>
    /// The sensor tree as a TreeList shows it: the top level is the model's nodes, and each node's
    /// visible children are under it.
    /// </summary>
    public class HWDevicesModel : ITreeModel
    {
        private readonly TreeModel treeModel;

        public HWDevicesModel(TreeModel treeModel)
        {
            this.treeModel = treeModel;
        }

        public IEnumerable GetChildren(object parent)
        {
            var node = parent as Node;
            return (node == null ? treeModel.Nodes : node.Nodes).Where(x => x.IsVisible);
        }
    }
}
