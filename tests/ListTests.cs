using System.Linq;
using RenbeVik.InfinityScrollView;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ListTests
{
    /// <summary>
    /// Gives -1 while no object of that name exists. A wait such as Rows(...) == 1 then keeps
    /// polling until the view is built.
    /// </summary>
    internal static int Rows(string view) { var v = GameObject.Find(view); return v ? v.GetComponent<InfinityScrollView>().Items.Count : -1; }
    /// <summary>
    /// Waits for both the title and a non-null text, so a page whose text has not yet arrived does
    /// not pass.
    /// </summary>
    internal static bool Browser(App app, string title) { return app.Until(() => InAppBrowser.LastTitle == title && InAppBrowser.LastText != null); }

    // Job 8: search an owned, a not owned and an unknown character.
    [Fact]
    public void SearchCharacter()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnBook");
            app.Do("tap BtnSearchWord");
            // 天 is only in copybook 2, which has no owner in the seed data. 龙 is in no copybook.
            app.Do("type searchInput 天");
            app.Do("tap BtnSearch");
            Assert.True(app.Dialog("还没有购买包含该汉字的字帖"));
            app.Do("type searchInput 龙");
            app.Do("tap BtnSearch");
            Assert.True(app.Dialog("汉字不存在"));
            app.Do("type searchInput 永");
            app.Do("tap BtnSearch");
            Assert.True(app.Until(() => app.Text("searchResult") == "永"));
            Assert.Equal("word", GameObject.Find("SearchImg").GetComponent<Button>().image.sprite.name);
            app.Do("tap SearchImg");
            // 永 is first in the server's Words table, so its word id is 1 and its page is titled
            // 永字.
            Assert.True(Browser(app, "永字"));
            app.Do("tap BtnBackToBook");
            Assert.Null(GameObject.Find("searchWordPanel"));
        }
    }

    // Job 9: my copybooks, two a row, the second slot hidden for an odd count, covers downloaded.
    [Fact]
    public void MyCopybooks()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnMine");
            app.Do("tap BtnBooks");
            // User 1 owns only copybook 1, so there is one row and its second slot is empty.
            Assert.True(app.Until(() => Rows("BooksView") == 1));
            Assert.Null(GameObject.Find("ItemBook 0/item2"));
            Assert.True(app.Until(() => GameObject.Find("ItemBook 0/item1").GetComponent<Image>().sprite != null));
        }
    }

    // Job 10: choose a copybook, its characters three a row, a character's page.
    [Fact]
    public void ChooseCopybookAndCharacter()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnBook");
            app.Do("tap BtnSelBook");
            Assert.True(GameObject.Find("leftSelBookPanel").GetComponent<Animator>().GetBool("LeftPanelOn"));
            app.Do("tap CoverView/itemCover 0/item1");
            Assert.Equal("1", PlayerPrefs.GetString("ziTieID"));
            // Copybook 1 holds four characters, so three a row gives two rows, and 大 is alone in
            // the second.
            Assert.True(app.Until(() => Rows("ZiTieView") == 2));
            Assert.True(app.Until(() => GameObject.Find("ItemZiTie 1/item1").GetComponent<Image>().sprite != null));
            Assert.Null(GameObject.Find("ItemZiTie 1/item2"));
            // A failed reload keeps the shown characters.
            app.StopServer();
            app.Do("tap CoverView/itemCover 0/item1");
            Assert.True(app.Logged("fail to request"));
            app.Do("tap ItemZiTie 1/item1");
            Assert.True(Browser(app, "大字"));
            app.Do("tap backToBookPanel");
            Assert.False(GameObject.Find("leftSelBookPanel").GetComponent<Animator>().GetBool("LeftPanelOn"));
        }
    }

    // Job 11: the showcase by BestHTTP and by WWW; a tap opens the writing page.
    [Fact]
    public void Showcase()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnAppre");
            // Three seeded writings at two a row give two rows. The second row's first item is
            // writing 3.
            Assert.True(app.Until(() => Rows("AppreView") == 2));
            app.Do("tap BtnRefresh");
            Assert.True(app.Until(() => Rows("AppreView") == 2 && GameObject.Find("ItemAppre 1/item1")));
            app.Do("tap ItemAppre 1/item1");
            Assert.True(Browser(app, "赏析"));
            Assert.Contains("作品 3", InAppBrowser.LastText);
        }
    }

    // Job 12: my works by WWW, by BestHTTP and in the showcase panel.
    [Fact]
    public void MyWorks()
    {
        using (var app = new App("1"))
        {
            app.Do("tap BtnMine");
            app.Do("tap BtnWorks");
            // User 1 has writings 1 and 3, which make one row. Writing 3 was seeded with 6 likes,
            // its index 2 times 3.
            Assert.True(app.Until(() => Rows("WorksView") == 1 && GameObject.Find("ItemWorks 0/item2")));
            app.Do("tap BtnReloadWorks");
            app.Do("tap ItemWorks 0/item2");
            Assert.True(Browser(app, "我的作品"));
            Assert.Contains("6 个赞", InAppBrowser.LastText);
            app.Do("tap BtnAppre");
            app.Do("tap BtnMyWorks");
            Assert.True(app.Until(() => Rows("WorksNew") == 1));
        }
    }
}
