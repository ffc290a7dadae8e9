/*
 * Checks that ParseOrderListItemNotes takes the text after order_notes_prefix on its line as the
 * document, joins the other lines with the given separator whether they end in \r\n or \n, and
 * turns null into an empty string.
 */
using ShoploClient.ShoploRESTClient;
using Xunit;

namespace Broker.Tests.Shoplo
{
    public class ShoploNotesTests
    {
        [Fact]
        public void MarkerLineGivesTheDocumentAndTheOtherLinesStayAsNotes()
        {
            string document;
            var notes = ShoploRESTClient.ParseOrderListItemNotes("Proszę dzwonić\r\n" + ShoploRESTClient.order_notes_prefix + "FV 12/2024\nbrama od podwórza", "/", out document);

            Assert.Equal("FV 12/2024", document);
            Assert.Equal("Proszę dzwonić/brama od podwórza", notes);
            Assert.Equal("", ShoploRESTClient.ParseOrderListItemNotes(null, "/", out document));
        }
    }
}
