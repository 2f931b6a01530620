using System;

namespace DalriVex.FSM
{
    public class ZEventArgs
    {
        public ZEventArgs() : this(String.Empty) { }

        public ZEventArgs(string eventName) : this(eventName, null)
        {
        }

        public ZEventArgs(string eventName, object sender, params object[] args)
        {
            EventName = eventName;
            Sender = sender;
            Args = args;
            Immediately = false;
        }

        public string EventName { get; set; }
        public object Sender { get; set; }
        //  аргументы события. Их можно перечислять через запятую (если известно, какой тип сколько элементов может передаваться)
        public object[] Args { get; set; }
        //  обязательно проецировать событие сразу, без очереди
        public bool Immediately { get; set; }
        //  менеджер событий, в котором ZEventArgs был создан
        public EventManager Manager { get; set; }

        public override string ToString()
        {
            return string.Format("[ZEventArgs: EventName={0}, Sender={1}, Args={2}]", EventName, Sender, Args);
        }
    }
}
