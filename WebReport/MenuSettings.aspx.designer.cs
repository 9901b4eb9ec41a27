#pragma warning disable 1591

/// <summary>
///MenuSettings クラス。
///</summary>
[global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public partial class MenuSettings : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState {
    
    /// <summary>
    /// UniquePageIdControl コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::UserControl_UniquePageIdControl UniquePageIdControl;
    
    /// <summary>
    /// ddlUserType コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.DropDownList ddlUserType;
    
    /// <summary>
    /// systemsearch コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl systemsearch;
    
    /// <summary>
    /// searchmenu コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl searchmenu;
    
    /// <summary>
    /// chkSelectAllUser コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkSelectAllUser;
    
    /// <summary>
    /// tblHeaderUser コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblHeaderUser;
    
    /// <summary>
    /// chkSelectAllMenu コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.CheckBox chkSelectAllMenu;
    
    /// <summary>
    /// tblMenuHeaderDiv コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblMenuHeaderDiv;
    
    /// <summary>
    /// gvUserInfo コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gvUserInfo;
    
    /// <summary>
    /// gvMenuList コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gvMenuList;
    
    /// <summary>
    /// gvMenuPopup コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.GridView gvMenuPopup;
    
    /// <summary>
    /// btnSave コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnSave;
    
    /// <summary>
    /// btnCancel コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnCancel;
    
    /// <summary>
    /// btnShow コントロール。
    /// </summary>
    /// <remarks>
    /// 自動生成されたフィールド。
    /// メモ: 変更する場合、フィールドの宣言をデザイナー ファイルから分離コード ファイルに移動します。
    /// </remarks>
    protected global::System.Web.UI.WebControls.Button btnShow;
    
    /// <summary>
    /// Profile プロパティ。
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// ApplicationInstance プロパティ。
    /// </summary>
    protected global::System.Web.HttpApplication ApplicationInstance {
        get {
            return ((global::System.Web.HttpApplication)(this.Context.ApplicationInstance));
        }
    }
}

#pragma warning restore 1591
