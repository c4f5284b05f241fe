// Stand-in for DevExpress WinForms editors (DevExpress is not served by any registry here):
// small working replacements on top of Windows Forms, with only the members the project calls.
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A drop-down list that shows the DisplayMember texts of its data source and stands for the
    /// ValueMember values (SelectedValue).
    /// </summary>
    public class LookUpEdit : ComboBox
    {
        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            BindingContext = new BindingContext();
            Properties = new Repository.RepositoryItemLookUpEdit(this);
        }

        public Repository.RepositoryItemLookUpEdit Properties { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemLookUpEdit
    {
        private readonly ComboBox _Owner;

        public RepositoryItemLookUpEdit(ComboBox Owner)
        {
            _Owner = Owner;
        }

        public object DataSource { get => _Owner.DataSource; set => _Owner.DataSource = value; }
        public string ValueMember { get => _Owner.ValueMember; set => _Owner.ValueMember = value; }
        public string DisplayMember { get => _Owner.DisplayMember; set => _Owner.DisplayMember = value; }
    }
}

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// A grid that shows the rows bound to its DataSource.
    /// </summary>
    public class GridControl : DataGridView
    {
    }
}
