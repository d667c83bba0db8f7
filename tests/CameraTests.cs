using System.Linq;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraTests
{
    // Job 5: a free copybook's code is added and my copybooks reloaded; a used code, a code that
    // is no copybook, each after Reset; back to the main canvas.
    [Fact]
    public void AddCopybookByQR()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnScan");
            app.Do("camera " + App.Data("qr-xingshu.png"));
            app.Do("tap BtnScanQR");
            Assert.True(app.Dialog("添加字帖"));
            Assert.Equal("ZT-0002-XINGSHU", app.Text("QRText"));
            Assert.True(app.Until(() => GlobalVar.UserID.idList.SequenceEqual(new[] { "1", "2" })));
            app.Do("camera " + App.Data("qr-lishu.png"));
            app.Do("tap BtnReset");
            Assert.True(app.Dialog("字帖已被使用"));
            app.Do("camera " + App.Data("qr-other.png"));
            app.Do("tap BtnReset");
            Assert.True(app.Dialog("请扫描正确的字帖二维码"));
            app.Do("tap BtnQRBack");
            Assert.Null(GameObject.Find("CanvasQR"));
            Assert.NotNull(GameObject.Find("BtnScanQR"));
        }
    }

    // Job 6: a still picture's code.
    [Fact]
    public void DecodeStillPicture()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnScan");
            app.Do("tap BtnScanQR");
            app.Do("picture " + App.Data("qr-lishu.png"));
            app.Do("tap BtnDecodePicture");
            Assert.Equal("ZT-0003-LISHU", app.Text("PictureText"));
        }
    }

    // Job 7: an owned character opens its page; after each new photo, one not owned and an unknown one.
    [Fact]
    public void ScanCharacter()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnScan");
            app.Do("camera " + App.Data("cam-yi.png"));
            app.Do("tap BtnScanWord");
            app.Do("tap startRecBtn");
            app.Do("tap vedioBtn");
            Assert.True(ListTests.Browser(app, "一字"));
            app.Do("tap rePhotoBtn");
            app.Do("camera " + App.Data("cam-shan.png"));
            app.Do("tap startRecBtn");
            app.Do("tap vedioBtn");
            Assert.True(app.Dialog("还没有购买包含该汉字的字帖"));
            app.Do("tap rePhotoBtn");
            app.Do("camera " + App.Data("cam-shi.png"));
            app.Do("tap startRecBtn");
            app.Do("tap vedioBtn");
            Assert.True(app.Dialog("汉字不存在"));
        }
    }

    // Job 13: the photo shows, is uploaded, and is then in my works, the refreshed showcase and the
    // writing list page.
    [Fact]
    public void UploadWork()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnAppre");
            app.Do("camera " + App.Data("cam-yi.png"));
            app.Do("tap BtnTakePhoto");
            Assert.True(app.Until(() => GameObject.Find("camPanel/rawImage").GetComponent<RawImage>().texture != null));
            Assert.True(GameObject.Find("camPanel").GetComponent<Animator>().GetBool("MSubPanelOn"));
            app.Do("tap UploadBtn");
            Assert.True(app.Until(() => MobileNativePopups.Open.Any(d => d.message == "上传图片成功")));
            app.Do("tap BtnMyWorks");
            Assert.True(app.Until(() => GameObject.Find("ItemWorksNew 1/item1")));
            app.Do("tap BtnWorksBack");
            app.Do("tap BtnRefresh");
            Assert.True(app.Until(() => GameObject.Find("AppreView/ItemAppre 1/item2/text2")?.GetComponent<Text>().text == "4"));
            app.Do("tap BtnAppreList");
            Assert.True(ListTests.Browser(app, "赏析列表"));
            Assert.Contains("作品 4", InAppBrowser.LastText);
        }
    }
}
