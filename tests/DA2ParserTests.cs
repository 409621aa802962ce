/*
 * Exercises DA2Parser on small inline .da2 texts. The tests cover reading sections and items,
 * writing a document back out and parsing it again, reporting a malformed item, merging another
 * document's values, and filling "?" items from another document. Parse and Value are the shared
 * helpers: one asserts that parsing succeeded, the other looks up one item's value as a string, or
 * null.
 */
using Xunit;

namespace galneTra.Tests
{
    // the .da2 dialect: sections, name=value; items, repeated names = arrays, "?" = unknown
    public class DA2ParserTests
    {
        /// <summary>
        /// The base document mixes an XML entity, spaces around '=' and ';', a repeated item name,
        /// and a section with an S attribute. Each test checks one of these against the parser.
        /// </summary>
        const string Settings = "<?xml version=\"1.0\"?>\n<quaradexVMCSettings>\n"
            + "  <VMCGen>NumSelections=2; VMCModelName=\"Luce &amp; Co\"; Price = 150 ;</VMCGen>\n"
            + "  <VMCPay>Coin=5;Coin=10;Coin=20;Decimals=2;</VMCPay>\n"
            + "  <VMCSel S=\"2\">SelFriendlyName=\"Tea\";</VMCSel>\n"
            + "</quaradexVMCSettings>";

        /// <summary>
        /// parseXMLFromString returns an empty string on success and an error text otherwise; these
        /// tests rely on that.
        /// </summary>
        static DA2Parser Parse(string xml)
        {
            DA2Parser p = new DA2Parser();
            Assert.Equal("", p.parseXMLFromString(xml));
            return p;
        }

        /// <summary>
        /// Returns null when either the section or the item is missing, so tests can assert absence
        /// with Assert.Null.
        /// </summary>
        static string Value(DA2Parser p, string section, int index, string name)
        {
            DA2Parser.Section s = p.getRoot().findSubsectionByName(section, index);
            DA2Parser.Voce v = s == null ? null : s.getVoceByName(name);
            return v == null ? null : v.getValueAsString();
        }

        [Fact]
        public void ParsesSectionsArraysAndQuestionMarks()
        {
            // Makes one item "?" and adds a section whose whole content is "?". These are the two
            // forms that hasAnyQuestionMark must see.
            DA2Parser p = Parse(Settings.Replace("Decimals=2;", "Decimals=?;").Replace("</quaradexVMCSettings>", "  <VMCPwr>?</VMCPwr>\n</quaradexVMCSettings>"));
            Assert.Equal("2", Value(p, "VMCGen", 0, "NumSelections"));
            // The spaces around "Price = 150 ;" are not kept in the value.
            Assert.Equal("150", Value(p, "VMCGen", 0, "Price"));
            Assert.Equal("Luce & Co", Value(p, "VMCGen", 0, "VMCModelName"));
            Assert.Equal(new[] { "5", "10", "20" }, Value(p, "VMCPay", 0, "Coin").Split(DA2Parser.ARRAY_SEP));
            Assert.True(p.getRoot().findSubsectionByName("VMCPay", 0).getVoceByName("Decimals").isAQuestion());
            Assert.Equal("Tea", Value(p, "VMCSel", 1, "SelFriendlyName"));              // <VMCSel S="2"> is selection index 1
            Assert.True(p.getRoot().findSubsectionByName("VMCPwr", 0).isAllSectionAQuestion());
            Assert.True(p.hasAnyQuestionMark());
        }

        [Fact]
        public void WrittenBackAndParsedAgain()
        {
            // Adds an unknown "Spare=?" item so the output can be checked for leaving it out.
            string xml = Parse(Settings.Replace("Decimals=2;", "Decimals=2;Spare=?;")).getDA2AsXMLString(true, "\r\n");
            // The written text declares utf-16, yet it parses again below, so the declared
            // encoding does not block reparsing from a string.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-16\"?>", xml);
            Assert.Contains("<VMCPay>Coin=5;Coin=10;Coin=20;Decimals=2;</VMCPay>", xml);   // the "?" item is left out
            Assert.Contains("<VMCSel S=\"2\">", xml);

            DA2Parser again = Parse(xml);
            Assert.Equal("Luce & Co", Value(again, "VMCGen", 0, "VMCModelName"));
            Assert.Equal("5§10§20", Value(again, "VMCPay", 0, "Coin"));
            Assert.Equal("Tea", Value(again, "VMCSel", 1, "SelFriendlyName"));
            // Because the "?" item was not written, it is gone after the round trip.
            Assert.Null(Value(again, "VMCPay", 0, "Spare"));

            // negative and decimal numbers are written bare, a quote in a string escaped: all of them read back
            DA2Parser p = Parse(Settings);
            DA2Parser.Section gen = p.getRoot().findSubsectionByName("VMCGen", 0);
            // A negative number, a decimal and a string with quotes are the cases that must
            // survive writing and reading back unchanged.
            gen.getVoceByName("Price").replaceValue("-3");
            gen.addVoce("Factor", "2.5");
            gen.getVoceByName("VMCModelName").replaceValue("Luce \"X2\"");
            again = Parse(p.getDA2AsXMLString(true, "\r\n"));
            Assert.Equal("-3", Value(again, "VMCGen", 0, "Price"));
            Assert.Equal("2.5", Value(again, "VMCGen", 0, "Factor"));
            Assert.Equal("Luce \"X2\"", Value(again, "VMCGen", 0, "VMCModelName"));
            // An item that was not touched keeps its value through the rewrite.
            Assert.Equal("2", Value(again, "VMCGen", 0, "NumSelections"));
        }

        [Fact]
        public void AFieldThatDoesNotParseIsReported()
        {
            // "Decimals 2;" has no '=' and must produce an error naming the missing character, not
            // an empty result.
            Assert.Contains("expected [=]", new DA2Parser().parseXMLFromString(Settings.Replace("Decimals=2;", "Decimals 2;")));
        }

        [Fact]
        public void UpdateTakesTheKnownValuesOfTheOther()
        {
            // After the update, values present in the other document replace this one's, and items
            // only here stay. A "?" in the other is skipped, a repeated name replaces the whole
            // array (5§10§20 becomes 1§2), and a section only in the other is added.
            DA2Parser mine = Parse(Settings);
            mine.updateMeWithThisOne(Parse("<?xml version=\"1.0\"?>\n<quaradexVMCSettings><VMCGen>Price=200;</VMCGen>"
                + "<VMCPay>Decimals=?;Coin=1;Coin=2;</VMCPay><VMCAdv>PinCode=7;</VMCAdv></quaradexVMCSettings>"));
            Assert.Equal("200", Value(mine, "VMCGen", 0, "Price"));
            Assert.Equal("2", Value(mine, "VMCGen", 0, "NumSelections"));
            Assert.Equal("2", Value(mine, "VMCPay", 0, "Decimals"));          // a "?" does not overwrite
            Assert.Equal("1§2", Value(mine, "VMCPay", 0, "Coin"));
            Assert.Equal("7", Value(mine, "VMCAdv", 0, "PinCode"));
        }

        [Fact]
        public void QuestionMarksAreResolvedFromTheOther()
        {
            // Only the asked items get values. A named "?" takes the other's value, or "0" when
            // the other lacks it, and a whole-section "?" becomes that section's full content.
            DA2Parser query = Parse("<?xml version=\"1.0\"?>\n<quaradexVMCSettings><VMCGen>NumSelections=?;Unknown=?;</VMCGen>"
                + "<VMCPay>?</VMCPay></quaradexVMCSettings>");
            query.resolveQuestionMarkUsingThisOne(Parse(Settings));
            Assert.Equal("2", Value(query, "VMCGen", 0, "NumSelections"));
            Assert.Equal("0", Value(query, "VMCGen", 0, "Unknown"));          // not in the other: 0
            Assert.Null(Value(query, "VMCGen", 0, "Price"));                  // not asked
            Assert.Contains("<VMCPay>Coin=5;Coin=10;Coin=20;Decimals=2;</VMCPay>", query.getDA2AsXMLString(true, "\n"));
        }
    }
}
