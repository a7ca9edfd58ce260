/*
 * Writes each message to this class's NLog logger at Info level and, when asked, also posts it to
 * a Telegram chat chosen by the current device's group. The chat text is HTML built from the
 * device name, the encoded message and the local time. It is sent on a thread-pool task, so the
 * caller does not wait for the network.
 */
using NLog;
using System;
using System.Net;
using SelfUI.ViewModel;
using Telegram.Bot;
using System.Threading.Tasks;
using SelfUI.Enums;
using Telegram.Bot.Types.Enums;

namespace SelfUI.Handlers
{
    public static class LogHandler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy defers building the client until the first Telegram send, so plain logging never
        /// creates it, and its default mode creates it once even under concurrent calls.
        /// </summary>
        private static readonly Lazy<TelegramBotClient> bot = new Lazy<TelegramBotClient>(() => new TelegramBotClient("YOUR_TELEGRAM_BOT_TOKEN"));
        public static void Log(string content, bool telegram = false)
        {
            logger.Info(content);

            if (telegram)
            {
                string groupId = string.Empty;
                // Several groups share one chat; the group is read from the shared MainViewModel
                // instance, which must be set up before any Telegram log.
                switch (MainViewModel.Instance.Device.Group)
                {
                    case GROUP_TYPES.ADMIN:
                    case GROUP_TYPES.VELVALIN:
                        groupId = "YOUR_ADMIN_CHAT_ID";
                        break;
                    case GROUP_TYPES.MOBESE:
                    case GROUP_TYPES.KUVETY:
                    case GROUP_TYPES.IRAK:
                    case GROUP_TYPES.CEZAYIR:
                    case GROUP_TYPES.TURKMENISTAN:
                    case GROUP_TYPES.TRVISA:
                        groupId = "YOUR_EXPORT_CHAT_ID";
                        break;
                    case GROUP_TYPES.FOTOMATIK:
                        groupId = "YOUR_FOTOMATIK_CHAT_ID";
                        break;
                    default:
                        break;
                }

                // Encoding the content matters because the text is sent with ParseMode.Html:
                // content such as "a < b" becomes "a &lt; b" instead of being read as markup.
                var messageText = $"<strong><strong> &#x1F4A5 INFORMATION &#x1F4A5 </strong></strong>\n" +
                $"<strong>CIHAZ : {MainViewModel.Instance.Device.DeviceName} </strong >\n" +
                $"<strong>MESAJ: {WebUtility.HtmlEncode(content)} </strong >\n" +
                $"<strong>TARIH : {DateTime.Now.ToString()} </strong >\n\n";

                // The task is not awaited, so Log returns at once and any failure from SendMessage
                // stays inside the task, unseen by the caller.
                Task.Run(async () =>
                {
                    await bot.Value.SendMessage(
                        chatId: groupId,
                        text: messageText,
                        parseMode: ParseMode.Html// use to define message type html or markdown
                    );
                });
            }
        }
    }
}
