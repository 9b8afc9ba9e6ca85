/*
 * Holds the name/value pair that Request uses for parsed items, and a dictionary that reads "name:
 * value" lines from a block of text. Each line is split at its first colon and both sides are
 * trimmed; lines without a colon are skipped.
 */
using System;
using System.Collections.Generic;
using PRIDALIN.TeleData;

namespace PRIDALIN.TeleData
{
    // format headeru zpravy
    // ver=1&command=commad&id=xxxxx[&parameters]\n
    // ver=1&result=OK|FAILED&id=xxxxx[&parameters]\n

    public class MessageParameter
    {
        public string name;
        public string value;

        public MessageParameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public override string ToString()
        {
            return "name=" + this.name + ", value=" + this.value;
        }
    }
   
    public class MessageParameters : Dictionary<string, MessageParameter>
    {
        public MessageParameters(string message)
        {
            string[] msg = message.Split('\n');
            for (int i = 0; i < msg.Length; i++)
            {
                if (msg[i].Contains(":"))
                {
                    string[] t = new string[2];
                    t[0] = msg[i].Substring(0, msg[i].IndexOf(':'));
                    t[1] = msg[i].Substring(msg[i].IndexOf(':') + 1);
                    MessageParameter parameter = new MessageParameter(t[0].Trim(), t[1].Trim());
                    // A repeated name makes Add throw ArgumentException; "a: b:c" gives name "a"
                    // and value "b:c".
                    base.Add(parameter.name, parameter);
                }
            }
        }
    }
}
