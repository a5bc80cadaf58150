/*
 * An HTTP page that serves as the message endpoint for a chat robot, answering only the address
 * set in the "ip" app setting. A POST carries ExternalId, Sender and Message. ExternalId picks the
 * handling: "0" and all-digit ids go through ProcessContent, and the codes -1 to -6 run fixed
 * actions. A per-sender count kept in the ASP.NET Cache throttles replies, and senders in hashHei
 * get no reply at all. Outgoing messages are pushed onto the static queue que, and each GET poll
 * takes one of them off. ProcessContent maps a message to a reply, and ChangeState builds a
 * greeting based on the hour.
 */
namespace QQRobotInterface
{
    using QQRobotInterface.cn.solralio.web;
    using System;
    using System.Collections;
    using System.Configuration;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Security;
    using System.Web.UI;

    public class _Default : Page
    {
        /// <summary>
        /// These static tables are shared by every request in the application. hashFriends maps a
        /// number string to a two-element array holding the trailing text and then the state word,
        /// as parsed from -2 and -4 events. Nothing in this class reads it back.
        /// </summary>
        public static Hashtable hashFriends = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Holds the blacklist: keys are sender strings and values are empty strings. The owner's
        /// 黑名单 command adds entries, 白名单 removes them, and Page_Load gives a listed sender an empty
        /// response.
        /// </summary>
        public static Hashtable hashHei = Hashtable.Synchronized(new Hashtable());
        public static Hashtable hashWenda = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Each entry is a newline-separated string, usually "0", a target number, then the text.
        /// "toq" entries swap the first two fields, and signature entries are "-4" followed by the
        /// text. The synchronized wrapper makes single calls thread-safe, but a check followed by a
        /// dequeue still needs the lock on SyncRoot.
        /// </summary>
        public static Queue que = Queue.Synchronized(new Queue());
        /// <summary>
        /// Owner number from configuration. Only this sender can run the blacklist, whitelist, to,
        /// toq and 签名 commands, and most notifications are queued to it.
        /// </summary>
        public string qq = ConfigurationManager.AppSettings["qq"];

        /// <summary>
        /// The response body is the reply, so every branch that writes nothing answers with an
        /// empty body. POST requests handle incoming events, and any other method is a poll for
        /// queued outgoing messages.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Checks the address with an exact string comparison. If the "ip" setting is missing,
            // Equals(null) is false, so every request is rejected.
            if (!Request.UserHostAddress.Equals(ConfigurationManager.AppSettings["ip"])) return;
            // The comparison ignores case, so "POST" and "post" both take this branch. GET and
            // every other method fall through to the polling branch.
            if (Request.RequestType.Equals("post", StringComparison.InvariantCultureIgnoreCase))
            {
                string ExternalId = Request.Form["ExternalId"].Trim();
                string Sender = Request.Form["Sender"].Trim();
                string Message = Request.Form["Message"].Trim();
                // A blacklisted sender's message is neither counted nor answered.
                if (hashHei.Contains(Sender))
                {
                }
                else
                {
                    int count = 0;
                    // The count is read once and replaced under one lock, so messages that arrive
                    // together from one sender are all counted.
                    lock (Cache)
                    {
                        object cached = Cache[Sender];
                        if (cached != null)
                        {
                            count = (int) cached;
                            Cache.Remove(Sender);
                        }
                        count++;
                        // Each message removes the entry and re-adds it with an absolute expiry
                        // measured from now, so the window restarts on every message.
                        // TimeSpan.Zero means no sliding expiration. For example, a 16th message
                        // within a minute of the previous one gets the slow-down text, and from
                        // the 21st message on the entry lives 10 minutes after the last message.
                        // Once it expires, counting starts again at 1.
                        Cache.Add(Sender, count, null, DateTime.Now.AddMinutes(count > 20 ? 10.0 : 1.0), TimeSpan.Zero, CacheItemPriority.High, null);
                    }
                    // Above 20, the request gets an empty reply and nothing is processed or
                    // queued.
                    if (count > 20)
                    {
                    }
                    else
                    {
                        // Counts 16 to 20 get only the warning, and the message itself is ignored.
                        if (count > 15)
                        {
                            Response.Write("您发送的速度太快了，还是休息一下吧。");
                        }
                        else
                        {
                            if (ExternalId == "0")
                            {
                                string reply = this.ProcessContent(ExternalId, Sender, Message);
                                // The reply is prefixed with a font tag whose third field is a
                                // random integer from 0 to 0xfffffe, because the upper bound of
                                // Random.Next is exclusive.
                                Response.Write("[font=宋体,9," + new Random().Next(0, 0xffffff).ToString() + "]" + reply);
                                if (Sender != this.qq)
                                {
                                    // Unless the owner sent the message, a copy quoting the sender
                                    // and the message is queued to the owner.
                                    que.Enqueue(string.Format("0\n" + this.qq + "\n{0}对机器人说：{1}", Sender, Message));
                                }
                            }
                            else
                            {
                                if (ExternalId == "-1")
                                {
                                    // Cache["receive"] holds only the latest event text, and the
                                    // -1, -3 and group branches each overwrite it.
                                    Cache["receive"] = string.Format("收到加好友的请求：{0}的消息：{1}", Sender, Message);
                                    que.Enqueue("0\n" + this.qq + "\n" + Sender + "加我为好友");
                                    // The reply echoes the incoming Message and appends the
                                    // hour-based greeting.
                                    Response.Write(Message + " " + this.ChangeState());
                                }
                                else
                                {
                                    if (ExternalId == "-2")
                                    {
                                        // Code -2 updates the table line by line and writes no
                                        // reply.
                                        StringReader reader = new StringReader(Message);
                                        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                                        {
                                            // A line reads digits, a space, one of four state
                                            // words in any case, a space, then the rest of the
                                            // line. For example, "12345 AWAY busy" stores
                                            // hashFriends["12345"] = {"busy", "AWAY"}.
                                            Match match = Regex.Match(line, @"^(\d+) (ONLINE|OFFLINE|AWAY|HIDDEN) (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                            string number = match.Groups[1].ToString();
                                            string state = match.Groups[2].ToString();
                                            string text = match.Groups[3].ToString();
                                            hashFriends[number] = new string[] { text, state };
                                        }
                                    }
                                    else
                                    {
                                        if (ExternalId == "-3")
                                        {
                                            // Nothing is recorded or answered when the sender is
                                            // "100000001".
                                            if (Sender != "100000001")
                                            {
                                                Cache["receive"] = string.Format("收到QQ：{0}的签名：{1}", Sender, Message);
                                                Response.Write(string.Format("{0}，您的新签名很有意思：{1}", Sender, Message));
                                            }
                                        }
                                        else
                                        {
                                            // Code -4 parses the same line format as -2. Each line
                                            // whose state is ONLINE appends one greeting to the
                                            // response, so two online lines produce two greetings
                                            // back to back.
                                            if (ExternalId == "-4")
                                            {
                                                StringReader reader = new StringReader(Message);
                                                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                                                {
                                                    Match match = Regex.Match(line, @"^(\d+) (ONLINE|OFFLINE|AWAY|HIDDEN) (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                                    string number = match.Groups[1].ToString();
                                                    string state = match.Groups[2].ToString();
                                                    string text = match.Groups[3].ToString();
                                                    hashFriends[number] = new string[] { text, state };
                                                    if (state.Equals("ONLINE", StringComparison.InvariantCultureIgnoreCase))
                                                    {
                                                        Response.Write(this.ChangeState());
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (ExternalId == "-5")
                                                {
                                                    // Code -5 only queues a notice to the owner, and the
                                                    // response body stays empty.
                                                    que.Enqueue("0\n" + this.qq + "\n机器人重启了！！！");
                                                }
                                                else
                                                {
                                                    if (ExternalId == "-6")
                                                    {
                                                        que.Enqueue("0\n" + this.qq + "\n" + Sender + "抖动");
                                                        Response.Write("再抖就把你吃掉[face16.gif]\n\n增加表情、字体、字号、颜色、接收群图片，用主动触发发送消息机制代替轮询。");
                                                    }
                                                    else
                                                    {
                                                        // Any other all-digit ExternalId is handled as a
                                                        // group message and passed to ProcessContent, which
                                                        // uses it as the gid in image replies. Negative
                                                        // codes outside -1 to -6 fail this test because of
                                                        // the minus sign and take the unknown branch.
                                                        if (Regex.IsMatch(ExternalId, @"^\d+$", RegexOptions.Compiled))
                                                        {
                                                            Cache["receive"] = string.Format("收到群：{0}的消息：{1}", ExternalId, Message);
                                                            string reply = this.ProcessContent(ExternalId, Sender, Message);
                                                            Response.Write("[font=宋体,9," + new Random().Next(0, 0xffffff).ToString() + "]" + reply);
                                                        }
                                                        else
                                                        {
                                                            // The unknown-message notice is both queued to the
                                                            // owner and written back as the reply.
                                                            que.Enqueue("0\n" + this.qq + "\n收到QQ：" + Sender + "未知消息");
                                                            Response.Write("收到QQ：" + Sender + "未知消息");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A poll with client=msnrobot gets an empty body and leaves the queue untouched.
                if (Request.QueryString["client"] == "msnrobot")
                {
                }
                else
                {
                    // One queued message is handed out per poll, so a backlog of n entries needs n
                    // requests. The lock keeps the count check and the dequeue together.
                    lock (que.SyncRoot)
                    {
                        if (que.Count > 0)
                        {
                            Response.Write(que.Dequeue());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Patterns are tried in a fixed order, and the first one that matches decides the reply.
        /// Owner-only commands also require Sender to equal qq, so the same text from anyone else
        /// falls through to later patterns and, in the end, to the chat fallback. Captured
        /// arguments are trimmed, and ".*?" anchored by "$" takes the rest of the line.
        /// </summary>
        private string ProcessContent(string ExternalId, string Sender, string Message)
        {
            Match match = Regex.Match(Message, @"^白名单 (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success && (Sender == this.qq))
            {
                // Removing the cache entry as well resets that sender's rate count, so a freshly
                // whitelisted sender starts again at 1.
                Cache.Remove(match.Groups[1].Value.Trim());
                hashHei.Remove(match.Groups[1].Value.Trim());
                return (match.Groups[1].Value.Trim() + "被移除黑名单");
            }
            match = Regex.Match(Message, @"^黑名单 (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success && (Sender == this.qq))
            {
                // Hashtable.Add throws on a duplicate key, so the entry is added only when absent.
                // Listing the same sender twice still gives the same reply.
                if (!hashHei.Contains(match.Groups[1].Value.Trim()))
                {
                    hashHei.Add(match.Groups[1].Value.Trim(), string.Empty);
                }
                return (match.Groups[1].Value.Trim() + "被列入黑名单");
            }
            // "to 12345 hello" queues "0\n12345\nhello". A message starting "toq" never matches
            // here, because this pattern needs a space right after "to".
            match = Regex.Match(Message, @"^to (\d+)(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success && (Sender == this.qq))
            {
                que.Enqueue(string.Format("0\n{0}\n{1}", match.Groups[1].Value.Trim(), match.Groups[2].Value.Trim()));
                return "发送成功";
            }
            match = Regex.Match(Message, @"^toq (\d+)(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success && (Sender == this.qq))
            {
                // Unlike "to", the number goes in the first field and "0" in the second, so "toq
                // 678 hi" queues "678\n0\nhi".
                que.Enqueue(string.Format("{0}\n0\n{1}", match.Groups[1].Value.Trim(), match.Groups[2].Value.Trim()));
                return "发送成功";
            }
            match = Regex.Match(Message, @"^签名 (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success && (Sender == this.qq))
            {
                // The signature text is queued under a "-4" first field with no target number.
                que.Enqueue(string.Format("-4\n{0}", match.Groups[1].Value.Trim()));
                return "签名设置成功[face79.gif]";
            }
            match = Regex.Match(Message, @"^ip (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // From here on, commands are open to every sender. Each creates a new WebService
            // instance and returns whatever its method returns as the reply.
            if (match.Success)
            {
                return new WebService().GetIP(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^id (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().GetUserID(match.Groups[1].Value.Trim());
            }
            // Only the whole message "today", in any case and ignoring surrounding spaces,
            // matches.
            if (Message.Trim().Equals("today", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WebService().History();
            }
            match = Regex.Match(Message, @"^m (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().Mobile(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^lt (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                // Returns a fixed URL string with the captured text inserted as the uin parameter,
                // and makes no call.
                return string.Format("http://wpa.qq.com/msgrd?v=3&uin={0}&site=qq&menu=yes", match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^tq (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().Weather(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^((yb)|(qh)) (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                // Groups 1 to 3 belong to the yb/qh alternation, so the argument is group 4.
                return new WebService().Zicode(match.Groups[4].Value.Trim());
            }
            match = Regex.Match(Message, @"^alexa (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().alexa(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^baidu (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().baidu(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^pr (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().pr(match.Groups[1].Value.Trim());
            }
            if (Message.Trim().Equals("joke", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WebService().joke();
            }
            match = Regex.Match(Message, @"^wb (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().wubi(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^jt (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().StrConvSimplified(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^ft (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                return new WebService().StrConvTraditional(match.Groups[1].Value.Trim());
            }
            match = Regex.Match(Message, @"^md5 (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                // FormsAuthentication returns the MD5 of the text as uppercase hexadecimal.
                return FormsAuthentication.HashPasswordForStoringInConfigFile(match.Groups[1].Value.Trim(), "md5");
            }
            // Group 1 is the courier code exactly as typed, in any case. The tracking number is
            // the last group, taken with Groups.Count - 1, so adding codes to the alternation does
            // not shift it. For example, "yuantong 1407157585" sends com=yuantong and
            // nu=1407157585.
            match = Regex.Match(Message, @"^((ems)|(aae)|(anjiekuaidi)|(anxindakuaixi)|(baifudongfang)|(biaojikuaidi)|(bht)|(cces)|(Coe)|(changyuwuliu)|(datianwuliu)|(debangwuliu)|(dpex)|(dhl)|(dsukuaidi)|(fedex)|(feikangda)|(fenghuangkuaidi)|(ganzhongnengda)|(guangdongyouzhengwuliu)|(huitongkuaidi)|(hengluwuliu)|(huaxialongwuliu)|(jiayiwuliu)|(jinguangsudikuaijian)|(jixianda)|(jiajiwuliu)|(jiayunmeiwuliu)|(kuaijiesudi)|(lianhaowuliu)|(longbanwuliu)|(minghangkuaidi)|(peisihuoyunkuaidi)|(quanchenkuaidi)|(quanjitong)|(quanritongkuaidi)|(quanyikuaidi)|(shenghuiwuliu)|(suer)|(shengfengwuliu)|(tiandihuayu)|(tiantian)|(tnt)|(ups)|(wanjiawuliu)|(wenjiesudi)|(wuyuansudi)|(wanxiangwuliu)|(xinbangwuliu)|(xinfengwuliu)|(xingchengjibian)|(xinhongyukuaidi)|(yafengsudi)|(yibangwuliu)|(youshuwuliu)|(yuanchengwuliu)|(yuantong)|(yuanweifeng)|(yuanzhijiecheng)|(yuefengwuliu)|(yunda)|(yuananda)|(Yuntongkuaidi)|(zhaijisong)|(zhongtiewuliu)|(zhongtong)|(zhongyouwuliu)) (.*?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            if (match.Success)
            {
                WebClient client = new WebClient();
                client.Encoding = Encoding.UTF8;
                // The download runs synchronously against the base URL in the "kuaidi100" setting,
                // the body is returned unchanged as the reply, and any WebException propagates to
                // the page.
                return client.DownloadString(ConfigurationManager.AppSettings["kuaidi100"] + "?id=YOUR_KUAIDI100_API_KEY&com=" + match.Groups[1].Value.Trim() + "&nu=" + match.Groups[match.Groups.Count - 1].Value.Trim() + "&show=3&muti=1&order=asc");
            }
            // Unlike "today" and "joke", this check does not trim, so "kuaidi " with a trailing
            // space falls through.
            if (Message.Equals("kuaidi", StringComparison.InvariantCultureIgnoreCase)) return "使用方法，快递公司代码+空格+单号，例如：yuantong 1407157585\r\n快递公司代码  公司名称\r\nems EMS\r\naae AAE全球专递\r\nanjiekuaidi 安捷快递\r\nanxindakuaixi 安信达快递\r\nbaifudongfang 百福东方\r\nbiaojikuaidi 彪记快递\r\nbht BHT\r\ncces 希伊艾斯快递\r\nCoe 中国东方（COE）\r\nchangyuwuliu 长宇物流\r\ndatianwuliu 大田物流\r\ndebangwuliu 德邦物流\r\ndpex DPEX\r\ndhl DHL\r\ndsukuaidi D速快递\r\nfedex fedex\r\nfeikangda 飞康达物流\r\nfenghuangkuaidi 凤凰快递\r\nganzhongnengda 港中能达物流\r\nguangdongyouzhengwuliu 广东邮政物流\r\nhuitongkuaidi 汇通快运\r\nhengluwuliu 恒路物流\r\nhuaxialongwuliu 华夏龙物流\r\njiayiwuliu 佳怡物流\r\njinguangsudikuaijian 京广速递\r\njixianda 急先达\r\njiajiwuliu 佳吉物流\r\njiayunmeiwuliu 加运美\r\nkuaijiesudi 快捷速递\r\nlianhaowuliu 联昊通物流\r\nlongbanwuliu 龙邦物流\r\nminghangkuaidi 民航快递\r\npeisihuoyunkuaidi 配思货运\r\nquanchenkuaidi 全晨快递\r\nquanjitong 全际通物流\r\nquanritongkuaidi 全日通快递\r\nquanyikuaidi 全一快递\r\nshenghuiwuliu 盛辉物流\r\nsuer 速尔物流\r\nshengfengwuliu 盛丰物流\r\ntiandihuayu 天地华宇\r\ntiantian 天天快递\r\ntnt TNT\r\nups UPS\r\nwanjiawuliu 万家物流\r\nwenjiesudi 文捷航空速递\r\nwuyuansudi 伍圆速递\r\nwanxiangwuliu 万象物流\r\nxinbangwuliu 新邦物流\r\nxinfengwuliu 信丰物流\r\nxingchengjibian 星晨急便\r\nxinhongyukuaidi 鑫飞鸿物流快递\r\nyafengsudi 亚风速递\r\nyibangwuliu 一邦速递\r\nyoushuwuliu 优速物流\r\nyuanchengwuliu 远成物流\r\nyuantong 圆通速递\r\nyuanweifeng 源伟丰快递\r\nyuanzhijiecheng 元智捷诚快递\r\nyuefengwuliu 越丰物流\r\nyunda 韵达快运\r\nyuananda 源安达\r\nYuntongkuaidi 运通快递\r\nzhaijisong 宅急送\r\nzhongtiewuliu 中铁快运\r\nzhongtong 中通速递\r\nzhongyouwuliu 中邮物流\r\n";
            // Finds the start of a FileName attribute value. For `<Image FileName="abc.jpg"/>`,
            // index moves just past the opening quote, end lands on the next quote, and the
            // substring is "abc.jpg".
            int index = Message.IndexOf("<Image FileName=\"", StringComparison.CurrentCultureIgnoreCase);
            if (index >= 0)
            {
                index += "<Image FileName=\"".Length;
                int end = Message.IndexOf('"', index + 1);
                if (end > 0)
                {
                    // Format slots: {0} is the file name, {1} is the seconds since 1970-01-01
                    // taken from local time and cast to int, and {2} is the ExternalId.
                    return string.Format("发现图片：http://qun.qq.com/cgi/svr/chatimg/get?pic={0}&gid={2}&time={1}\n\n", Message.Substring(index, end - index), (int) (DateTime.Now - DateTime.Parse("1970-1-1")).TotalSeconds, ExternalId);
                }
            }
            // The help text is returned for "h" alone, in any case.
            if (Message.Trim().Equals("h", StringComparison.InvariantCultureIgnoreCase)) return "\r\n使用方法为命令+空格+参数，可用命令如下\r\nhelp：查看小I帮助菜单，例如：help\r\nkuaidi：查看快递帮助菜单，例如：kuaidi\r\nip：查询IP地址或者域名所属地，例如：ip solralio.cn\r\nid：查询身份证号码，例如：id 220103198810101010\r\ntoday：查询历史上的今天，例如：today\r\nm：查询手机号码归属地，例如：m 13800000000\r\ntq：查询天气预报，例如：tq 上海\r\njoke：讲一个笑话，例如：joke\r\nalexa：查询网站alexa排名，例如：alexa solralio.cn\r\nbaidu：查询网站百度收录数，例如：baidu solralio.cn\r\npr：查询网站 Google PR值，例如：pr solralio.cn\r\nwb：查询五笔字根，例如：wb 发\r\njt：转化成简体字，例如：jt 我想要轉化成簡體啊\r\nft：转化成繁体字，例如：ft 我想要转化成简体啊\r\nlt：发起QQ聊天，例如：lt 10001\r\nmd5：计算MD5值，例如：md5 admin\r\nqh：区号，例如：qh 0571或者qh 上海\r\nyb：邮编，例如：yb 0571或者yb 上海\r\n";
            // When no command matches, the message goes to the chat call. Literal backslash-r
            // pairs in its reply become carriage returns, and a null or empty reply gives a fixed
            // apology.
            string reply = Xiaoi.xiaoi.chatXiaoi(Message);
            if (!string.IsNullOrEmpty(reply)) return reply.Replace(@"\r", "\r"); else return "您的问题是在太高深了，我还没有学会。[face15.gif]\n您可以发送help来查看我会哪些内容。";
        }

        /// <summary>
        /// Builds the current local time plus a remark chosen by DateTime.Now.Hour. The cases cover
        /// all hours from 0 to 23, and the return after the switch is there because the language
        /// requires every path to return a value.
        /// </summary>
        private string ChangeState()
        {
            // DateTime.Now.ToString() formats the time using the server's current culture.
            string greeting = "您好，现在的时间是：" + DateTime.Now.ToString() + "，\n";
            switch (DateTime.Now.Hour)
            {
                case 1:
                    return (greeting + "一点多啦！别忘了休息哦！");

                case 2:
                    return (greeting + "你真是工作狂啊，该休息了，身体是革命的本钱！");

                case 3:
                    return (greeting + "午夜三点！你还不准备睡觉吗？");

                case 4:
                    return (greeting + "凌晨四点多了，一定要把您这种忘我的工作精神上报中央！");

                case 5:
                    return (greeting + "您是刚起床还是还没睡啊？");

                case 6:
                    return (greeting + "早上好！新一天又开始啦！有什么打算呢？");

                case 7:
                    return (greeting + "吃过早饭了吗？");

                case 8:
                case 9:
                case 10:
                    return (greeting + "早！又是忙碌的一天！");

                case 11:
                    return (greeting + "快中午啦，准备做饭了呀！");

                case 12:
                    return (greeting + "中午好！你吃饭了吗？");

                case 13:
                case 14:
                    return (greeting + "下午好，准备准备要上班了！");

                case 15:
                case 16:
                case 17:
                    return (greeting + "下午好！");

                case 18:
                case 19:
                    return (greeting + "新闻联播你看了吗？吃晚饭了没？");

                case 20:
                case 21:
                case 22:
                    return (greeting + "别工作了，找个电影看看睡觉吧？");

                case 23:
                    return (greeting + "不早了，快休息吧？");

                case 0:
                    return (greeting + "午夜时分，你可要注意身体呢！");
            }
            return greeting;
        }
    }
}
