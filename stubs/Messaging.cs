// STAND-IN for System.Messaging (MSMQ): Mono's own throws NotImplementedException in GetPrivateQueuesByMachine.
// Each private queue is a folder under the folder that Web.config names (appSettings MSMQFolder, "~/" for the
// site root); each message is a file in it, named by the message's ID and holding the message body.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Hosting;

namespace System.Messaging
{
    public class Message
    {
        public Message(object body)
        {
            Body = body;
        }

        public object Body { get; set; }

        public string Id { get; internal set; }
    }

    public class MessageQueue : System.ComponentModel.Component
    {
        private readonly string folder;

        public MessageQueue(string path)
        {
            Path = path;
            folder = System.IO.Path.Combine(RootFolder, path.Substring(path.LastIndexOf('\\') + 1));
        }

        public string Path { get; private set; }

        private static string RootFolder
        {
            get
            {
                string root = ConfigurationManager.AppSettings["MSMQFolder"];
                return root.StartsWith("~/") ? HostingEnvironment.MapPath(root) : root;
            }
        }

        /// <summary>
        /// Ignores machineName and names this machine in every path, unlike System.Messaging, which
        /// lists the named machine's queues.
        /// </summary>
        public static MessageQueue[] GetPrivateQueuesByMachine(string machineName)
        {
            if (!Directory.Exists(RootFolder))
            {
                return new MessageQueue[0];
            }
            return Directory.GetDirectories(RootFolder)
                .Select(queueFolder => new MessageQueue(Environment.MachineName + "\\private$\\" + System.IO.Path.GetFileName(queueFolder)))
                .ToArray();
        }

        public Message[] GetAllMessages()
        {
            return Directory.GetFiles(folder)
                .Select(file => new Message(File.ReadAllText(file)) { Id = System.IO.Path.GetFileName(file) })
                .ToArray();
        }

        public void Send(object obj)
        {
            Message message = obj as Message ?? new Message(obj);
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(System.IO.Path.Combine(folder, name), Convert.ToString(message.Body));
            message.Id = name;
        }
    }
}
