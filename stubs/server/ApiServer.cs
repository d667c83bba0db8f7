// Stand-in for the app's PHP API server: every action the app sends, answered from in-memory data.
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using StbImageWriteSharp;

/// <summary>
/// Answers the app's API requests, choosing the action from the query or form field "a" and reading
/// the other fields from the same merged dictionary. Users, copybooks, writings and per-cookie
/// sessions live only in memory, seeded by the constructor. A new PHPSESSID is issued whenever the
/// cookie is missing or unknown. One lock on the instance serialises the work on that state.
/// Replies are a JSON envelope of code, msg and content (code 0 on success), an HTML page, or a
/// PNG; an unknown action gets code 1.
/// </summary>
public class ApiServer
{
    class User { public string uid, username, password, tel, nickname; }
    class Copybook { public string id, title, qr, owner; public string[] words; }
    class Writing { public string id, uid, likes = "0"; public byte[] image; }

    readonly List<User> users = new List<User>();
    readonly List<Copybook> books = new List<Copybook>();
    readonly List<Writing> writings = new List<Writing>();
    readonly Dictionary<string, Dictionary<string, string>> sessions = new Dictionary<string, Dictionary<string, string>>();
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The seed data: a user, copybooks with their QR texts (1 owned, 2 free, 3 used by another user),
    // their characters (a word's id is its place in Words, from 1) and a few writings.
    static readonly string[] Words = { "永", "一", "人", "大", "天", "地", "书", "山" };
    public ApiServer()
    {
        users.Add(new User { uid = "1", username = "calligrapher", password = "123456", tel = "13800000000", nickname = "墨客" });
        users.Add(new User { uid = "2", username = "reader", password = "654321", tel = "13900000000", nickname = "读者" });
        books.Add(new Copybook { id = "1", title = "楷书入门", qr = "ZT-0001-KAISHU", owner = "1", words = new[] { "永", "一", "人", "大" } });
        books.Add(new Copybook { id = "2", title = "行书精选", qr = "ZT-0002-XINGSHU", words = new[] { "天", "地", "书" } });
        books.Add(new Copybook { id = "3", title = "隶书字帖", qr = "ZT-0003-LISHU", owner = "2", words = new[] { "山" } });
        foreach (var uid in new[] { "1", "2", "1" })
            writings.Add(new Writing { id = (writings.Count + 1).ToString(), uid = uid, likes = (writings.Count * 3).ToString(), image = Png(writings.Count + 10) });
    }

    /// <summary>Starts listening on 127.0.0.1 (port 0: any free port, read back from Urls).</summary>
    public static WebApplication Start(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + port);
        var server = new ApiServer();
        app.Run(server.Handle);
        app.StartAsync().Wait();
        Console.WriteLine("API server stand-in on " + app.Urls.First() + "/api.php?a=");
        return app;
    }

    async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        var f = req.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
        IFormFile upload = null;
        if (req.HasFormContentType)
        {
            var form = await req.ReadFormAsync();
            foreach (var p in form) f[p.Key] = p.Value.ToString();
            upload = form.Files.GetFile("image");
        }
        byte[] image = null;
        if (upload != null) { var ms = new MemoryStream(); await upload.CopyToAsync(ms); image = ms.ToArray(); }
        string sid = req.Cookies["PHPSESSID"];
        (int status, string type, byte[] body) answer;
        lock (this)
        {
            if (sid == null || !sessions.ContainsKey(sid)) { sid = Convert.ToHexString(RandomNumberGenerator.GetBytes(13)).ToLowerInvariant(); sessions[sid] = new Dictionary<string, string>(); }
            ctx.Response.Headers.SetCookie = "PHPSESSID=" + sid + "; path=/";
            var host = "http://" + req.Host + "/api.php?a=";
            answer = Answer(Get(f, "a"), f, image, sessions[sid], host);
        }
        ctx.Response.StatusCode = answer.status;
        ctx.Response.ContentType = answer.type;
        await ctx.Response.Body.WriteAsync(answer.body);
    }

    static string Get(Dictionary<string, string> f, string key) { return f.TryGetValue(key, out var v) ? v : ""; }

    static (int, string, byte[]) Json(int code, string msg, object content = null)
    {
        return (200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { ["code"] = code, ["msg"] = msg, ["content"] = content ?? "" }, json));
    }
    static (int, string, byte[]) Ok(object content = null) { return Json(0, "请求成功", content); }
    static (int, string, byte[]) Page(string title, string text, int status = 200)
    {
        var html = "<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1><p>" + text + "</p></body></html>";
        return (status, "text/html; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(html));
    }
    static object List(IEnumerable<object> items) { return new { list = items.ToList() }; }

    (int, string, byte[]) Answer(string action, Dictionary<string, string> f, byte[] image, Dictionary<string, string> session, string host)
    {
        string uid = Get(f, "uid");
        switch (action)
        {
            case "send":
                {
                    var tel = Get(f, "tel");
                    if (tel == "") return Json(1, "手机号不能为空");
                    var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                    session["tel"] = tel; session["code"] = code;
                    Console.WriteLine("[SMS] to " + tel + ": verification code " + code);
                    return Ok();
                }
            case "login":
                if (Get(f, "type") == "2")
                {
                    var tel = Get(f, "tel");
                    if (tel.Length != 11 || !tel.All(char.IsDigit)) return Json(1, "请输入有效的手机号");
                    if (!session.TryGetValue("code", out var code) || session["tel"] != tel || Get(f, "verify") != code) return Json(1, "验证码不正确");
                    var user = users.FirstOrDefault(u => u.tel == tel);
                    if (user == null) users.Add(user = new User { uid = (users.Count + 1).ToString(), username = tel, tel = tel, nickname = tel });
                    return Ok(new { uid = user.uid });
                }
                else
                {
                    string name = Get(f, "username"), pass = Get(f, "password");
                    if (name == "" || pass == "") return Json(1, "用户名和密码不能为空");
                    var user = users.FirstOrDefault(u => u.username == name && u.password == pass);
                    return user == null ? Json(1, "用户名或密码不正确") : Ok(new { uid = user.uid });
                }
            case "ownZt":
                return Ok(List(books.Where(b => b.owner == uid).Select(b => new { zt_id = b.id, cover = host + "picture&name=cover" + b.id, title = b.title })));
            case "getWords":
                {
                    var book = books.FirstOrDefault(b => b.id == Get(f, "zt_id"));
                    if (book == null) return Json(1, "字帖不存在");
                    return Ok(List(book.words.Select(w => new { word_id = WordId(w), wname = w, image_url = host + "picture&name=word" + WordId(w) })));
                }
            case "getAllWritings":
                return Ok(List(writings.Select(w => new { writing_id = w.id, image_url = host + "writingImage&id=" + w.id })));
            case "getWritings":
                return Ok(List(writings.Where(w => w.uid == uid).Select(w => new { writing_id = w.id, likes = w.likes, image_url = host + "writingImage&id=" + w.id, like_status = "0" })));
            case "addZitie":
                {
                    var book = books.FirstOrDefault(b => b.qr == Get(f, "zt"));
                    if (book == null) return Json(1, "请扫描正确的字帖二维码");
                    if (book.owner != null) return Json(1, "字帖已被使用");
                    book.owner = uid;
                    return Ok();
                }
            case "searchWord":
                {
                    var w = Get(f, "wname");
                    if (!books.Any(b => b.words.Contains(w))) return Json(1, "汉字不存在");
                    if (!books.Any(b => b.owner == uid && b.words.Contains(w))) return Json(1, "还没有购买包含该汉字的字帖");
                    return Ok(new { id = WordId(w), wname = w });
                }
            case "getNickname":
                {
                    var user = users.FirstOrDefault(u => u.uid == uid);
                    return user == null ? Json(1, "用户不存在") : Ok(new { nickname = user.nickname });
                }
            case "changeNickname":
                {
                    var user = users.FirstOrDefault(u => u.uid == uid);
                    if (user == null) return Json(1, "用户不存在");
                    user.nickname = Get(f, "nickname");
                    return Ok();
                }
            case "uploadWriting":
                if (image == null || image.Length == 0 || !users.Any(u => u.uid == uid)) return Json(1, "上传失败");
                writings.Add(new Writing { id = (writings.Count + 1).ToString(), uid = uid, image = image });
                return Ok();
            case "wordPage":
                {
                    var id = Get(f, "word_id");
                    var w = Words.FirstOrDefault(x => WordId(x) == id);
                    return w == null ? Page("页面不存在", "没有这个字", 404) : Page(w + "字", "汉字“" + w + "”的写法讲解");
                }
            case "writingPage":
                {
                    var w = writings.FirstOrDefault(x => x.id == Get(f, "writing_id"));
                    return w == null ? Page("页面不存在", "没有这个作品", 404) : Page("作品 " + w.id, "作者 " + users.First(u => u.uid == w.uid).nickname + "，" + w.likes + " 个赞");
                }
            case "writingListPage":
                {
                    var user = users.FirstOrDefault(u => u.uid == uid);
                    if (user == null) return Page("页面不存在", "没有这个用户", 404);
                    return Page(user.nickname + "的作品", string.Join("，", writings.Where(w => w.uid == uid).Select(w => "作品 " + w.id)));
                }
            case "aboutUs":
                return Page("关于我们", "书法字帖应用：扫码添加字帖，临摹、搜索和识别汉字，分享作品。");
            case "picture":
                return (200, "image/png", Png(Get(f, "name").GetHashCode()));
            case "writingImage":
                {
                    var w = writings.FirstOrDefault(x => x.id == Get(f, "id"));
                    return w == null ? Page("页面不存在", "没有这张图片", 404) : (200, "image/png", w.image);
                }
        }
        return Json(1, "未知请求");
    }

    static string WordId(string w) { return (Array.IndexOf(Words, w) + 1).ToString(); }

    // A small blank placeholder picture of one colour.
    static byte[] Png(int seed)
    {
        const int size = 16;
        var px = new byte[size * size * 3];
        for (int i = 0; i < px.Length; i++) px[i] = (byte)(seed >> (i % 3 * 8));
        var ms = new MemoryStream();
        new ImageWriter().WritePng(px, size, size, ColorComponents.RedGreenBlue, ms);
        return ms.ToArray();
    }
}
