// The host's part of Unity's scene: creates the GameObjects the scripts expect, adds each script
// of src/ to its object, wires their public fields and the buttons' onClick as the scene would.
using System.Reflection;
using RenbeVik.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each call of Build creates another full set of objects with the same names.
/// </summary>
public static class Scene
{
    /// <summary>
    /// A null parent makes a root object; children are built under parents that are still inactive.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Host.Show reads this Animator's bools to print a panel as open or closed.
    /// </summary>
    static GameObject Animated(string name, GameObject parent) { var go = Obj(name, parent); go.AddComponent<Animator>(); return go; }

    // Sets the scripts' public fields by name, as the scene's serialized values.
    static T Wire<T>(T component, params object[] nameValue) where T : Component
    {
        // Arguments come in name, value pairs; a name that is not a public instance field of T
        // makes GetField return null, so SetValue throws.
        for (int i = 0; i < nameValue.Length; i += 2)
            typeof(T).GetField((string)nameValue[i], BindingFlags.Instance | BindingFlags.Public).SetValue(component, nameValue[i + 1]);
        // Returning the component lets a call build, wire and store it in one expression.
        return component;
    }

    static Text Label(string name, GameObject parent, string text = "") { var t = Obj(name, parent).AddComponent<Text>(); t.text = text; return t; }

    static InputField Input(string name, GameObject parent) { return Obj(name, parent).AddComponent<InputField>(); }

    // A button with its image and a label; each call is a (target, method[, argument]) persistent listener.
    static Button Btn(string name, GameObject parent, string label, params object[] calls)
    {
        var go = Obj(name, parent);
        var b = go.AddComponent<Button>();
        // The Image is kept as the button's image so List can wire it as a cell's picture.
        b.image = go.AddComponent<Image>();
        // The label child is named after the button plus "Text", the name Host.Show looks for; a
        // null label creates no child.
        if (label != null) Label(name + "Text", go, label);
        for (int i = 0; i < calls.Length; i += 2)
        {
            // A third element counts as the call's argument only when it is not a Unity Object; an
            // Object there starts the next pair. So (book, "SelBook", cover, "updateZiTie") adds
            // two listeners, while (cell, "OnClickItem", 0) adds one with argument 0.
            var arg = i + 2 < calls.Length && !(calls[i + 2] is Object) ? calls[i + 2] : null;
            b.onClick.AddPersistentListener((Object)calls[i], (string)calls[i + 1], arg);
            // Skips the argument so the next pair starts after it.
            if (arg != null) i++;
        }
        return b;
    }

    // A list view with its cell template: a cell of `slots` items, each a button with a picture and a text.
    static T List<T>(string name, GameObject parent, int slots, out InfinityScrollView view) where T : InfinityBaseItem
    {
        view = Obj(name, parent).AddComponent<InfinityScrollView>();
        // The cell is a child of the view named after its type; InfinityScrollView takes this
        // child as its row template.
        var cell = Obj(typeof(T).Name, view.gameObject).AddComponent<T>();
        for (int i = 1; i <= slots; i++)
        {
            // A one-slot cell has "item1" calling OnClickItem with 0; a cell of several slots has
            // item i calling OnClick plus i with no argument.
            var item = slots == 1 ? Btn("item1", cell.gameObject, null, cell, "OnClickItem", 0) : Btn("item" + i, cell.gameObject, null, cell, "OnClick" + i);
            // A one-slot cell uses the fields avatar and text, others avatar1, text1 and so on;
            // each text label is a child of its item.
            Wire(cell, slots == 1 ? "avatar" : "avatar" + i, item.image, slots == 1 ? "text" : "text" + i, Label("text" + i, item.gameObject));
            // Only cells of several slots have item1, item2, … fields for the slot objects.
            if (slots > 1) Wire(cell, "item" + i, item.gameObject);
        }
        return cell;
    }

    static void Show(Button b, GameObject shown, GameObject[] panels)
    {
        // One listener per panel: the shown panel gets SetActive(true) and every other one
        // SetActive(false), in the order of panels.
        foreach (var p in panels) b.onClick.AddPersistentListener(p, "SetActive", p == shown);
    }

    /// <summary>Builds the scene inactive, wires it, then activates it as a loaded scene starts.</summary>
    public static void Build()
    {
        var canvas = Obj("Canvas", null, false);
        var camera1 = Obj("Camera1", null, false);
        var camera2 = Obj("Camera2", null, false);
        var canvasQR = Obj("CanvasQR", null, false);
        var qrScene = Obj("QRScene", null, false);
        var main = Obj("Main", null, false);
        var imgRecog = Obj("ImgRecog", null, false);

        // Every main panel starts hidden except the bottom bar; which panel appears first is left
        // to the scripts once active.
        var panelLogin = Obj("PanelLogin", canvas, false);
        var panelScan = Obj("PanelScan", canvas, false);
        var panelBook = Obj("PanelBook", canvas, false);
        var panelAppre = Obj("PanelAppreciate", canvas, false);
        var panelMine = Obj("PanelMine", canvas, false);
        var panelBottom = Obj("PanelBottom", canvas);
        // The login panel is not among these, so the bottom bar never shows or hides it.
        var mainPanels = new[] { panelScan, panelBook, panelAppre, panelMine };

        Wire(main.AddComponent<CheckLogin>(), "PanelLogin", panelLogin, "PanelScan", panelScan, "PanelBottom", panelBottom);
        imgRecog.AddComponent<ImgRecog>();

        // Login panel and its phone sub-panel.
        var login = panelLogin.AddComponent<LoginControl>();
        // Active under an inactive parent, so it shows as soon as PanelLogin does.
        var phone = Obj("phoneLoginPanel", panelLogin);
        Btn("BtnPhoneLogin", panelLogin, "手机号登录", login, "PhoneLogin");
        var reg = Btn("RegBtn", phone, null, login, "onRegBtnClick");
        // The names are the public fields of LoginControl. RegBtn gets no label from Btn; the
        // RegBtnText label created here follows the same naming, so Host.Show prints it as that
        // button's label.
        Wire(login, "phoneLoginPanel", phone, "PanelLogin", panelLogin, "PanelScan", panelScan,
            "userName", Input("userName", phone), "passWord", Input("passWord", phone),
            "RegBtn", reg, "RegBtnText", Label("RegBtnText", reg.gameObject, "获取验证码"),
            "LoginBtn", Btn("LoginBtn", phone, "登录", login, "LoginConfirm"),
            "SubLoginBtn", Btn("SubLoginBtn", phone, "用户名登录", login, "PhoneLoginConfirm"));
        Btn("BestRegBtn", phone, "获取验证码 (BestHTTP)", login, "onBestRegBtnClick");
        Btn("BestLoginBtn", phone, "登录 (BestHTTP)", login, "BestLoginConfirm");
        Btn("BtnBackToLogin", phone, "返回", login, "BackToPanel");

        // QR scanning: its camera and canvas.
        var device = camera2.AddComponent<DeviceCameraController>();
        // The decoder and QRSecenControl share the one DeviceCameraController on Camera2.
        var decoder = Wire(camera2.AddComponent<QRCodeDecodeController>(), "e_DeviceController", device);
        var qr = Wire(qrScene.AddComponent<QRSecenControl>(), "camera1", camera1, "camera2", camera2, "Canvas1", canvas, "Canvas2", canvasQR, "e_DeviceController", device);
        var qrTest = canvasQR.AddComponent<QRDecodeTest>();
        Wire(qrTest, "e_qrController", decoder, "UiText", Label("QRText", canvasQR),
            "resetBtn", Btn("BtnReset", canvasQR, "重新扫描", qrTest, "Reset").gameObject, "scanLineObj", Obj("ScanLine", canvasQR));
        // Hidden only after wiring, through the field Wire just set.
        qrTest.resetBtn.SetActive(false);
        Btn("BtnQRBack", canvasQR, "返回", qr, "onBackBtnClick");
        // Host's picture command sets this component's targetTex; BtnDecodePicture then calls its
        // Decode.
        var still = canvasQR.AddComponent<DecodeByStaticPic>();
        Wire(still, "resultText", Label("PictureText", canvasQR));
        Btn("BtnDecodePicture", canvasQR, "识别图片", still, "Decode");

        // Scan panel: QR entry and the handwritten character scan.
        Btn("BtnScanQR", panelScan, "扫码添加字帖", qr, "onBtnClick");
        var scan = panelScan.AddComponent<ScanWord>();
        var scanPanel = Animated("ScanWordPanel", panelScan);
        var area = Obj("scanArea", scanPanel);
        ((RectTransform)area.transform).rect = new Rect(0, 0, 600, 600);
        var wordImg = Obj("wordImg", scanPanel);
        wordImg.AddComponent<RawImage>();
        var charFunc = Obj("CharReco", panelScan);
        charFunc.AddComponent<charRecoFunc_NS.charRecoFunc>();
        Wire(scan, "wordText", Label("wordText", scanPanel).gameObject, "wordImg", wordImg, "ScanWordPanel", scanPanel, "charFunc", charFunc, "scanArea", area,
            "startRecBtn", Btn("startRecBtn", scanPanel, "识别", scan, "picReconizing").gameObject,
            "rePhotoBtn", Btn("rePhotoBtn", scanPanel, "重拍", scan, "reStartPhoto").gameObject,
            "vedioBtn", Btn("vedioBtn", scanPanel, "查看", scan, "goToVideo").gameObject);
        // Both buttons start hidden after being wired; the recognise button stays visible.
        scan.rePhotoBtn.SetActive(false);
        scan.vedioBtn.SetActive(false);
        Btn("BtnScanWord", panelScan, "扫描汉字", scan, "startScanCam");

        // Book panel: the characters of the chosen copybook, the cover list on the left, the search.
        var book = panelBook.AddComponent<PanelBookControl>();
        var ziTie = panelBook.AddComponent<ControlItemZiTie>();
        // Copybook rows hold three characters each; the control gets the view through its field.
        List<ItemZiTie>("ZiTieView", panelBook, 3, out var ziTieView);
        ziTie.infinityScroll1 = ziTieView;
        var left = Animated("leftSelBookPanel", panelBook);
        var cover = left.AddComponent<ControlItemCover>();
        var coverCell = List<itemCover>("CoverView", left, 1, out var coverView);
        // The cover row template holds both the copybook view and its own list view.
        Wire(coverCell, "itemZiTie", ziTieView, "CoverView", coverView);
        cover.CoverView = coverView;
        var back = Btn("backToBookPanel", panelBook, "关闭", book, "BackToBookPanelLeft").gameObject;
        // The close button starts hidden, as does the search panel below.
        back.SetActive(false);
        var searchPanel = Animated("searchWordPanel", panelBook);
        searchPanel.SetActive(false);
        var search = searchPanel.AddComponent<SearchWord>();
        Wire(search, "searchInput", Input("searchInput", searchPanel).gameObject, "searchResult", Label("searchResult", searchPanel));
        Btn("BtnSearch", searchPanel, "搜索", search, "onSearchBtnClick");
        // The search result button has no label, so the screen shows only its image state.
        search.SearchImg = Btn("SearchImg", searchPanel, null, search, "onSearchResultBtnClick");
        Btn("BtnBackToBook", searchPanel, "返回", book, "BackToBookPanelSel");
        Wire(book, "searchWordPanel", searchPanel, "leftSelBookPanel", left, "backToBookPanel", back, "CoverView", coverView, "ZiTieView", ziTieView);
        // Two listeners in order: PanelBookControl.SelBook first, then
        // ControlItemCover.updateZiTie.
        Btn("BtnSelBook", panelBook, "选择字帖", book, "SelBook", cover, "updateZiTie");
        Btn("BtnSearchWord", panelBook, "检索文字", book, "SearchWord");

        // Showcase panel: everyone's works, the photo upload and the user's own works.
        var appre = panelAppre.AddComponent<PanelAppreControl>();
        var appreList = panelAppre.AddComponent<ControlItemAppre>();
        // The out argument writes the view straight into the control's AppreView field.
        List<ItemAppre>("AppreView", panelAppre, 2, out appreList.AppreView);
        var camPanel = Animated("camPanel", panelAppre);
        var photo = Obj("rawImage", camPanel).AddComponent<RawImage>();
        var worksPanel = Animated("worksPanel", panelAppre);
        var worksNew = worksPanel.AddComponent<ControlItemWorksNew>();
        List<ItemWorksNew>("WorksNew", worksPanel, 2, out worksNew.WorksNew);
        Wire(appre, "camPanel", camPanel, "worksPanel", worksPanel, "rawImage", photo, "UploadBtn", Btn("UploadBtn", camPanel, "上传", appre, "upLoadFile"));
        Btn("BtnCamBack", camPanel, "返回", appre, "BackToPanel");
        Btn("BtnWorksBack", worksPanel, "返回", appre, "BackToPanel");
        Btn("BtnTakePhoto", panelAppre, "拍照", appre, "TakePhoto");
        // MyWorks runs before the new-works list reloads.
        Btn("BtnMyWorks", panelAppre, "我的作品", appre, "MyWorks", worksNew, "updateZiTie");
        Btn("BtnAppreList", panelAppre, "赏析列表", appre, "BtnAppreOnclick");
        Btn("BtnRefresh", panelAppre, "刷新", appreList, "updateZiTie");

        // Mine panel and its sub-panels.
        var mine = panelMine.AddComponent<PanelMineControl>();
        var subUser = Animated("subPanelUser", panelMine);
        var subWorks = Animated("subPanelworks", panelMine);
        var subBooks = Animated("subPanelbooks", panelMine);
        var subSetting = Animated("subPanelSetting", panelMine);
        var works = subWorks.AddComponent<ControlItemWorks>();
        List<ItemWorks>("WorksView", subWorks, 2, out works.WorksView);
        var books = subBooks.AddComponent<ControlItemBook>();
        List<ItemBook>("BooksView", subBooks, 2, out books.BooksView);
        Wire(mine, "subPanelUser", subUser, "subPanelworks", subWorks, "subPanelbooks", subBooks, "subPanelSetting", subSetting,
            "subAbout", Obj("subAbout", panelMine), "PanelLogin", panelLogin, "PanelScan", panelScan, "PanelBook", panelBook,
            "PanelAppreciate", panelAppre, "PanelMine", panelMine, "username", Obj("username", panelMine), "password", Obj("password", panelMine),
            "changeNicheng", Input("changeNicheng", subUser).gameObject, "nicheng", Label("nicheng", panelMine));
        // No calls are given, so tapping BtnUser runs nothing.
        Btn("BtnUser", panelMine, "用户");
        Btn("BtnWorks", panelMine, "我的作品", works, "updateZiTie");
        Btn("BtnBooks", panelMine, "我的字帖", books, "updateZiTie");
        Btn("BtnReloadWorks", subWorks, "刷新", works, "Reload");
        Btn("BtnEditName", panelMine, "修改昵称", mine, "JumpToMPanelInput");
        Btn("BtnSaveName", subUser, "保存", mine, "SaveName");
        Btn("BtnBackInput", subUser, "返回", mine, "BackToMPanelInput");
        Btn("BtnSaveSetting", subSetting, "保存设置", mine, "SaveSetting");
        foreach (var sub in new[] { subWorks, subBooks, subSetting })
        {
            var backBtn = Btn("BtnBack", Obj("Header", sub), "返回");
            // Added here rather than through Btn because a GameObject argument would be taken as
            // the next target; each back button passes its own GameObject.
            backBtn.onClick.AddPersistentListener(mine, "BackToMPanel", backBtn.gameObject);
        }
        Btn("BtnExit", panelMine, "退出登录", mine, "exitAccount");
        Btn("BtnAbout", panelMine, "关于我们", mine, "about");

        // The bottom bar shows one main panel and hides the others.
        Show(Btn("BtnScan", panelBottom, "扫描"), panelScan, mainPanels);
        Show(Btn("BtnBook", panelBottom, "字帖"), panelBook, mainPanels);
        Show(Btn("BtnAppre", panelBottom, "赏析"), panelAppre, mainPanels);
        Show(Btn("BtnMine", panelBottom, "我的"), panelMine, mainPanels);

        // Roots are activated in this order, Canvas first and ImgRecog last.
        foreach (var root in new[] { canvas, camera1, camera2, canvasQR, qrScene, main, imgRecog }) root.SetActive(true);
    }
}
