/*
 * Checks that Request and Response match their wire form: a line of name=value pairs joined by
 * ampersands, starting with ver=ver_001 and ending with a newline. Tests build messages from enums
 * and parameter arrays and parse lines back into typed properties. MessageParameters is also
 * tested, which reads lines of the form "name: value".
 */
using System;
using PRIDALIN.TeleData;
using Xunit;

namespace Tests
{
    public class MessageTests
    {
        [Fact]
        public void BuildsRequestLine()
        {
            // With no card given, the line carries no card pair.
            Assert.Equal("ver=ver_001&command=test\n", new Request(e_commands.test).Message);
            Request request = new Request(e_commands.copy, e_cards.TK400, new string[] { "file_name=a.xml", "force=true" });
            // The card is written by its enum name after the command, and extra parameters follow
            // verbatim in their given order.
            Assert.Equal("ver=ver_001&command=copy&card=TK400&file_name=a.xml&force=true\n", request.Message);
            // ToString leaves out the version and the card.
            Assert.Equal("command=copy", request.ToString());
            Assert.Throws<ArgumentException>(() => new Request(e_commands.copy, null));
        }

        [Fact]
        public void TaskCommandsTakeTheKeyFromTheFirstParameter()
        {
            // For task commands the first array entry is a bare number that becomes id.
            Request alone = new Request(e_commands.task_status, new string[] { "5" });
            Assert.Equal("ver=ver_001&command=task_status&id=5\n", alone.Message);
            Assert.Equal("command=task_status, id=5", alone.ToString());
            // Entries after the id are appended after it.
            Assert.Equal("ver=ver_001&command=task_remove&id=7&force=true\n", new Request(e_commands.task_remove, new string[] { "7", "force=true" }).Message);
            // An id that is not a number is rejected.
            Assert.Throws<ArgumentException>(() => new Request(e_commands.task_status, new string[] { "x" }));
        }

        [Fact]
        public void ParsesRequestLine()
        {
            // The card "TK-400" still maps to TK400, and percent escapes such as %20 are decoded.
            Request request = new Request("ver=ver_001&command=copy&card=TK-400&protocol=IEC104&id=12&file_name=a%20b.xml" +
                "&address_bonding=2&service_ssh=false&service_www=0&write_reg=1&write_reg=2&extra=x%26y\n");
            Assert.Equal(e_commands.copy, request.Command);
            Assert.Equal(e_cards.TK400, request.Card);
            Assert.Equal(e_protocols.IEC104, request.Protocol);
            Assert.Equal(12u, request.Key);
            Assert.Equal("a b.xml", request.FileName);
            // The numeric value 2 maps to the prp member.
            Assert.Equal(e_adress_bonding.prp, request.AddressBonding);
            Assert.True(request.ServiceSSH);
            Assert.False(request.ServiceWWW);
            // Repeated write_reg pairs are collected in order.
            Assert.Equal(new string[] { "1", "2" }, request.WriteReg);
            // Unrecognised names land in Parameters with their values decoded, so %26 becomes an
            // ampersand.
            Assert.Equal(new string[] { "x&y" }, request.Parameters);
            // The name "Active" matches the active member despite its capital letter.
            Assert.Equal(e_adress_bonding.active, new Request("command=set_net&address_bonding=Active").AddressBonding);
        }

        [Fact]
        public void ParsesMultiCommandAndRejectsUnknownCommand()
        {
            // Everything after the second command pair is kept raw in MultiCommand, and its id
            // does not set Key.
            Request request = new Request("ver=ver_001&command=multicommand&command=copy&id=3\n");
            Assert.Equal(e_commands.multicommand, request.Command);
            Assert.Equal("command=copy&id=3", request.MultiCommand);
            Assert.Equal(0u, request.Key);
            Assert.Throws<ArgumentException>(() => new Request("ver=ver_001&command=no_such_command"));
        }

        [Fact]
        public void BuildsResponseLine()
        {
            // A text argument makes a failed response whose description is that text.
            Response failed = new Response("bad card");
            Assert.Equal("ver=ver_001&result=failed&description=bad card\n", failed.Message);
            Assert.Equal("result=failed, description=bad card", failed.ToString());
            // A number argument makes a success response carrying that id.
            Assert.Equal("ver=ver_001&result=success&id=5\n", new Response(5u).Message);
            // For task_status the given reply body is passed through under the version prefix.
            Assert.Equal("ver=ver_001&result=success&id=9\n", new Response(e_commands.task_status, "result=success&id=9").Message);
            // For copy, a body without an id is rejected.
            Assert.Throws<ArgumentException>(() => new Response(e_commands.copy, "result=success"));
        }

        [Fact]
        public void ParsesNameValueLines()
        {
            // Names and values are trimmed and split at the first colon only, so the URL keeps its
            // own colons, and the line with no colon is skipped.
            MessageParameters parameters = new MessageParameters(" host : http://x:80 \nno colon here\nuser:admin");
            Assert.Equal(2, parameters.Count);
            Assert.Equal("http://x:80", parameters["host"].value);
            Assert.Equal("admin", parameters["user"].value);
            // A repeated name is rejected.
            Assert.Throws<ArgumentException>(() => new MessageParameters("a: 1\na: 2"));
        }
    }
}
