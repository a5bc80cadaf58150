/*
 * These xUnit tests drive the Default.aspx page over HTTP. One shared fixture starts the server
 * and waits until the page answers. A form POST with ExternalId, Sender and Message stands for an
 * incoming chat message or event, and the body of the response is the reply. A plain GET takes one
 * queued outgoing entry and returns an empty string once the queue is empty. Tests that inspect
 * the queue drain it first, so entries left by earlier tests do not leak in.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Runs ./start as the README does and stops the whole process tree afterwards.</summary>
public sealed class Server : IDisposable
{
    /// <summary>
    /// Every test reaches the same server through this one client, which the fixture hands out.
    /// </summary>
    public readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    readonly Process start;

    public Server()
    {
        // The search walks up from the build output folder until it finds a folder that holds the
        // start script.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "start"))) root = Path.GetDirectoryName(root)!;
        start = Process.Start(new ProcessStartInfo(Path.Combine(root, "start")) { WorkingDirectory = root })!;
        // The first request compiles the page; client=msnrobot leaves the queue alone.
        for (int tries = 0; !Answers(); tries++)
        {
            // Startup gives up after 180 one-second waits, or as soon as the script exits. Dispose
            // runs here because a constructor that throws leaves no object for xUnit to dispose,
            // so the script would keep running.
            if (tries == 180 || start.HasExited) { Dispose(); throw new Exception("the page did not answer"); }
            Thread.Sleep(1000);
        }
    }

    bool Answers()
    {
        // Blocking on Result wraps connection errors in AggregateException, so a server that is
        // not listening yet counts as not answering. A non-success status also counts.
        try { return Http.GetAsync("Default.aspx?client=msnrobot").Result.IsSuccessStatusCode; }
        catch (AggregateException) { return false; }
    }

    /// <summary>
    /// Passing true kills the whole process tree, so processes started by the script stop too.
    /// </summary>
    public void Dispose() => start.Kill(true);
}

// One class, so the tests run one after another over the page's shared queue and tables. Each
// test has sender numbers of its own; the owner is 10000.
public class PageTests : IClassFixture<Server>
{
    const string Owner = "10000";
    readonly HttpClient http;

    public PageTests(Server server) => http = server.Http;

    /// <summary>
    /// These three form fields are all the page reads from an incoming message.
    /// </summary>
    static FormUrlEncodedContent Form(string id, string sender, string message) =>
        new FormUrlEncodedContent(new Dictionary<string, string> { ["ExternalId"] = id, ["Sender"] = sender, ["Message"] = message });

    /// <summary>
    /// A non-success status throws here and fails the test. The body comes back unchecked.
    /// </summary>
    string Post(string id, string sender, string message) =>
        http.PostAsync("Default.aspx", Form(id, sender, message)).Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;

    /// <summary>Posts a chat message and returns the reply without its font tag.</summary>
    string Say(string id, string sender, string message)
    {
        string reply = Post(id, sender, message);
        // The reply must start with a font tag that ends in a number. Cutting after the first ']'
        // removes only that tag: "[font=X,9,0]abc" becomes "abc".
        Assert.Matches(@"^\[font=宋体,9,\d+\]", reply);
        return reply.Substring(reply.IndexOf(']') + 1);
    }

    string Poll(string query = "") => http.GetStringAsync("Default.aspx" + query).Result;

    List<string> Drain()
    {
        var entries = new List<string>();
        // Each GET removes one entry, so polling stops at the first empty body.
        for (string entry; (entry = Poll()) != "";) entries.Add(entry);
        return entries;
    }

    [Fact]
    public void DirectMessageIsAnsweredAndReportedToTheOwnerUnlessTheOwnerSentIt()
    {
        Drain();
        Assert.Equal("http://wpa.qq.com/msgrd?v=3&uin=1&site=qq&menu=yes", Say("0", "2001", "lt 1"));
        // A report is three lines separated by newlines: 0, the owner number, and the sender's
        // number followed by the text.
        Assert.Equal(new[] { "0\n10000\n2001对机器人说：lt 1" }, Drain());
        Say("0", Owner, "lt 1");
        Assert.Empty(Drain());
    }

    [Fact]
    public void GroupMessageIsAnsweredByTheCommandsAndReportsNothing()
    {
        Drain();
        // A nonzero ExternalId marks a group message, and the MD5 digest comes back as uppercase
        // hex.
        Assert.Equal("21232F297A57A5A743894A0E4A801FC3", Say("4242", "2002", "md5 admin"));
        Assert.Empty(Drain());
    }

    [Fact]
    public void EventsAnswerAndQueueForTheOwner()
    {
        Drain();
        Assert.StartsWith("hi 您好，现在的时间是：", Post("-1", "2003", "hi"));
        Assert.Equal("", Post("-2", "2003", "1 ONLINE a\n2 OFFLINE b"));
        Assert.Equal("2003，您的新签名很有意思：sig", Post("-3", "2003", "sig"));
        Assert.Equal("", Post("-3", "100000001", "sig"));
        // Three status lines produce exactly two greetings.
        Assert.Equal(2, Regex.Matches(Post("-4", "2003", "1 ONLINE a\n2 OFFLINE b\n3 online c"), "您好，现在的时间是").Count);
        Assert.Equal("", Post("-5", "2003", "x"));
        Assert.StartsWith("再抖就把你吃掉", Post("-6", "2003", "x"));
        Assert.Equal("收到QQ：2003未知消息", Post("abc", "2003", "x"));
        // The queue keeps posting order; events -2, -4 and the ignored -3 sender add nothing to
        // it.
        Assert.Equal(new[] { "0\n10000\n2003加我为好友", "0\n10000\n机器人重启了！！！", "0\n10000\n2003抖动", "0\n10000\n收到QQ：2003未知消息" }, Drain());
    }

    [Fact]
    public void EachPollHandsOutOneEntryAndMsnrobotLeavesTheQueue()
    {
        Drain();
        Post("-5", "2004", "x");
        Post("-6", "2004", "x");
        // A poll with client=msnrobot returns empty and consumes nothing, as the two polls that
        // follow show.
        Assert.Equal("", Poll("?client=msnrobot"));
        Assert.Equal("0\n10000\n机器人重启了！！！", Poll());
        Assert.Equal("0\n10000\n2004抖动", Poll());
        Assert.Equal("", Poll());
    }

    [Fact]
    public void OwnerBlocksAndUnblocks()
    {
        Assert.Equal("2005被列入黑名单", Say("0", Owner, "黑名单 2005"));
        // A blocked sender gets an empty body, not a font-tagged reply.
        Assert.Equal("", Post("0", "2005", "lt 1"));
        Assert.Equal("2005被移除黑名单", Say("0", Owner, "白名单 2005"));
        Assert.StartsWith("http://wpa.qq.com/", Say("0", "2005", "lt 1"));
    }

    [Fact]
    public void OwnerCommandsFromOthersFallThroughToTheChatReply()
    {
        // From anyone but the owner, the block command is treated as chat, so 2007 stays
        // unblocked.
        Assert.Equal("你说：黑名单 2007\r我记住了。", Say("0", "2006", "黑名单 2007"));
        Assert.StartsWith("http://wpa.qq.com/", Say("0", "2007", "lt 1"));
    }

    [Fact]
    public void OwnerQueuesMessagesAndSignature()
    {
        Drain();
        Assert.Equal("发送成功", Say("0", Owner, "to 2008 hi"));
        Assert.Equal("发送成功", Say("0", Owner, "toq 2008 hi"));
        Assert.Equal("签名设置成功[face79.gif]", Say("0", Owner, "签名 new sig"));
        // The three commands queue three different shapes: target-first, target-second, and a
        // two-line -4 signature entry.
        Assert.Equal(new[] { "0\n2008\nhi", "2008\n0\nhi", "-4\nnew sig" }, Drain());
    }

    [Fact]
    public void RateLimitWarnsFrom16AndSilencesFrom21UntilUnblocked()
    {
        // Messages 1 to 15 are answered, 16 to 20 get the warning, and the 21st gets an empty
        // body. Whitelisting resets this.
        for (int i = 1; i <= 15; i++) Say("0", "2009", "lt 1");
        for (int i = 16; i <= 20; i++) Assert.Equal("您发送的速度太快了，还是休息一下吧。", Post("0", "2009", "lt 1"));
        Assert.Equal("", Post("0", "2009", "lt 1"));
        Say("0", Owner, "白名单 2009");
        Assert.StartsWith("http://wpa.qq.com/", Say("0", "2009", "lt 1"));
    }

    [Theory]
    [InlineData("lt 10001", "http://wpa.qq.com/msgrd?v=3&uin=10001&site=qq&menu=yes")]
    [InlineData("md5 admin", "21232F297A57A5A743894A0E4A801FC3")]
    [InlineData("kuaidi", "使用方法，快递公司代码+空格+单号，例如：yuantong 1407157585\r\n")]
    [InlineData("h", "kuaidi：查看快递帮助菜单，例如：kuaidi\r\n")]
    public void CommandsAnsweredByThePage(string message, string expected)
    {
        // Contains is used because the help replies carry more lines than the expected one.
        Assert.Contains(expected, Say("0", "2010", message));
    }

    [Theory]
    [InlineData("ip solralio.cn", "GetIP: solralio.cn")]
    [InlineData("id 220103198810101010", "GetUserID: 220103198810101010")]
    [InlineData("today", "History")]
    [InlineData("m 13800000000", "Mobile: 13800000000")]
    [InlineData("tq 上海", "Weather: 上海")]
    [InlineData("yb 上海", "Zicode: 上海")]
    [InlineData("qh 0571", "Zicode: 0571")]
    [InlineData("alexa solralio.cn", "alexa: solralio.cn")]
    [InlineData("baidu solralio.cn", "baidu: solralio.cn")]
    [InlineData("pr solralio.cn", "pr: solralio.cn")]
    [InlineData("joke", "joke")]
    [InlineData("wb 发", "wubi: 发")]
    [InlineData("jt 我想要轉化成簡體啊", "StrConvSimplified: 我想要轉化成簡體啊")]
    [InlineData("ft 我想要转化成简体啊", "StrConvTraditional: 我想要转化成简体啊")]
    public void LookupsGoThroughTheSoapService(string message, string expected)
    {
        // The expected text pins the operation each command reaches; yb and qh both reach Zicode.
        Assert.Equal(expected, Say("4242", "2011", message));
    }

    [Fact]
    public void OtherMessagesGetTheChatReplyOrTheFallback()
    {
        Assert.Equal("你说：你好，今天怎么样\r我记住了。", Say("4242", "2012", "你好，今天怎么样"));
        // An empty message gets the fallback text.
        Assert.StartsWith("您的问题是在太高深了，我还没有学会。", Say("0", "2012", ""));
    }

    [Fact]
    public void CourierTrackingAndImageLinks()
    {
        string tracking = Say("0", "2013", "yuantong 1407157585");
        Assert.Contains("yuantong", tracking);
        Assert.Contains("1407157585", tracking);
        // The link includes the file name and the group id. Its time value changes, so only the
        // prefix is compared.
        Assert.StartsWith("发现图片：http://qun.qq.com/cgi/svr/chatimg/get?pic=abc.jpg&gid=4242&time=", Say("4242", "2013", "<Image FileName=\"abc.jpg\" />"));
    }

    [Fact]
    public void OtherAddressesGetAnEmptyBody()
    {
        var handler = new SocketsHttpHandler
        {
            ConnectCallback = async (context, token) =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                // Binding to a second loopback address makes the request arrive from a different
                // source address than the fixture's client.
                socket.Bind(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0));
                await socket.ConnectAsync(context.DnsEndPoint, token);
                // Passing true makes the stream own the socket, so disposing the stream closes the
                // socket.
                return new NetworkStream(socket, true);
            }
        };
        using var other = new HttpClient(handler) { BaseAddress = http.BaseAddress };
        // Only the body is checked: requests from other addresses get an empty body.
        Assert.Equal("", other.PostAsync("Default.aspx", Form("0", "2014", "h")).Result.Content.ReadAsStringAsync().Result);
    }
}
