/*
 * Backs the product, version and purchase panels with one view. Three view models are registered
 * on ProductInfoView, and each reads the licensing state from SystemContext.Product on every
 * property get. The two subclasses add no members, so all three show the same values.
 */
using System.Windows.Controls;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using ThinkingTools.Admin.Security.Enum;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 产品/版本/购买信息界面：显示 SystemContext.Product 的授权状态
    /// </summary>
    public partial class ProductInfoView : UserControl
    {
        public ProductInfoView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 产品信息：名称、类别、版本、授权来源、授权版本与有效期（SystemContext.Product）
    /// </summary>
    [RegisterViewModelUrl(typeof(ProductInfoView))]
    public class ProductInfoViewModel : HViewModelBase
    {
        public ProductInfo Product
        {
            get { return SystemContext.Product; }
        }

        /// <summary>
        /// 授权版本（未授权、试用版……）
        /// </summary>
        public string Edition
        {
            get { return SystemContext.Product.GetCurrentEnum().ToString(); }
        }

        /// <summary>
        /// 有效期：未授权或已过期时为“未授权”
        /// </summary>
        public string Validity
        {
            get
            {
                // A null Product turns the lifted comparison into null > 0, which is false, so the
                // text is "未授权"; a ValidityDate of 0 gives the same.
                if (SystemContext.Product?.ValidityDate > 0)
                    return string.Format("{0}到期", SystemContext.Product.ValidityTime?.ToString("yyyy-MM-dd"));
                return "未授权";
            }
        }
    }

    /// <summary>
    /// 版本信息：同产品信息，显示版本号与已安装版本
    /// </summary>
    [RegisterViewModelUrl(typeof(ProductInfoView))]
    public class VersionInfoViewModel : ProductInfoViewModel
    {
    }

    /// <summary>
    /// 购买信息：授权状态与有效期；本程序中不能购买，授权照旧
    /// </summary>
    [RegisterViewModelUrl(typeof(ProductInfoView))]
    public class PurchaseInfoViewModel : ProductInfoViewModel
    {
    }
}
