// Stand-in for the shell's Sage.Messaging library: a local message board that hands each message
// to the handlers subscribed to its MessageId and gathers their replies.
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace Sage.Messaging
{
    public interface IMessageTypeDescriptor
    {
        string MessageId { get; set; }
        string Xml { get; }
    }

    public class MessageTypeDescriptor : IMessageTypeDescriptor
    {
        public string MessageId { get; set; }

        public string Xml
        {
            get { return string.Format("<MessageTypeDescriptor MessageId=\"{0}\"/>", SecurityElement.Escape(MessageId)); }
        }
    }

    /// <summary>Answers a message's parameter with the reply's parameters.</summary>
    public delegate MessageParams MessageHandler(object parameter);

    public class MessageBoard
    {
        private readonly Dictionary<string, MessageHandler> _handlers = new Dictionary<string, MessageHandler>();

        public void Subscribe(string messageId, MessageHandler handler)
        {
            MessageHandler handlers;
            _handlers.TryGetValue(messageId, out handlers);
            _handlers[messageId] = handlers + handler;
        }

        /// <summary>Calls every handler of the descriptor's MessageId; one that throws gives a failed response.</summary>
        public MessageResponse[] SendMessage(string descriptorXml, object parameter)
        {
            XmlDocument descriptor = new XmlDocument();
            descriptor.LoadXml(descriptorXml);
            MessageHandler handlers;
            if (!_handlers.TryGetValue(descriptor.DocumentElement.GetAttribute("MessageId"), out handlers))
                return new MessageResponse[0];

            List<MessageResponse> responses = new List<MessageResponse>();
            foreach (MessageHandler handler in handlers.GetInvocationList())
            {
                try
                {
                    responses.Add(new MessageResponse(handler(parameter), null));
                }
                catch (Exception error)
                {
                    responses.Add(new MessageResponse(null, error));
                }
            }
            return responses.ToArray();
        }
    }

    public class MessageParam
    {
        public MessageParam(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class MessageParams : List<MessageParam>
    {
        public MessageParam Find(string name)
        {
            return Find(param => param.Name == name);
        }
    }

    public class MessageResponse
    {
        public MessageResponse(MessageParams returnParams, Exception error)
        {
            ReturnParams = returnParams;
            Error = error;
        }

        public MessageParams ReturnParams { get; private set; }
        public Exception Error { get; private set; }
    }

    public class MessageResponseCollection
    {
        private readonly MessageResponse[] _responses;

        public MessageResponseCollection(MessageResponse[] responses)
        {
            _responses = responses;
        }

        public MessageResponseCollection Successes
        {
            get { return new MessageResponseCollection(Array.FindAll(_responses, response => response.Error == null)); }
        }

        public int SuccessCount
        {
            get { return Successes._responses.Length; }
        }

        public MessageResponse Item(int index)
        {
            return _responses[index];
        }
    }
}
