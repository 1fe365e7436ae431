// A stand-in for the outside DevExpress.XtraEditors.XtraUserControl: a plain UserControl base class.
namespace DevExpress.XtraEditors
{
    public class XtraUserControl : System.Windows.Forms.UserControl
    {
    }
}
