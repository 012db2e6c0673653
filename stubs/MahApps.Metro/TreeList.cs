// Stands in for MahApps.Metro's TreeList: a plain tree view over a tree model.
using System.Collections;
using System.Linq;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Tree
{
    /// <summary>
    /// A tree of items: the children of a parent, the top level being the children of null.
    /// </summary>
    public interface ITreeModel
    {
        IEnumerable GetChildren(object parent);
    }

    /// <summary>
    /// Shows the model's items, each by its text, all expanded.
    /// </summary>
    public class TreeList : TreeView
    {
        private ITreeModel model;

        public ITreeModel Model
        {
            get { return model; }
            set
            {
                model = value;
                Items.Clear();
                UpdateTree();
            }
        }

        /// <summary>
        /// Shows the items again with their current text. Where a level has another number of
        /// items than before it is built anew, and a level with none is emptied; otherwise its
        /// items stay, with their expansion and selection.
        /// </summary>
        public void UpdateTree()
        {
            if (model != null)
                Fill(Items, null);
        }

        private void Fill(ItemCollection items, object parent)
        {
            var children = model.GetChildren(parent).Cast<object>().ToList();
            if (items.Count != children.Count)
            {
                items.Clear();
                foreach (var child in children)
                    items.Add(new TreeViewItem { IsExpanded = true });
            }
            for (int i = 0; i < children.Count; i++)
            {
                var item = (TreeViewItem)items[i];
                item.Header = children[i].ToString();
                Fill(item.Items, children[i]);
            }
        }
    }
}
