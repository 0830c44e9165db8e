/*
 * Checks the typed dive filter end to end. Each case sets filter text on a SelectionState, hands
 * the parsed filter to a real store holding the three test dives, and compares the dive numbers
 * that come back. Parser error messages are checked by constructing TextDiveLogFilter directly.
 * The last test covers the fall-back to a whole-text search, the empty filter and the change
 * event.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.UI.ViewState.DiveLogFilterParser;
using Assets.Scripts.UI.ViewState.DiveLogFilters;
using Xunit;

namespace ProjectTests.Selection
{
    /// <summary>The typed dive filter: SelectionState.SetCurrentFilter, applied by the real store.</summary>
    [Collection("Engine")]
    public class DiveLogFilterTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets a fresh store and state.
        /// NewStore also resets process-wide settings, which is why the class sits in the Engine
        /// collection and never runs alongside the other tests in it.
        /// </summary>
        private readonly LocalCacheToSyncableAdaptor _store = TestDives.NewStore();
        private readonly SelectionState _state = new SelectionState();

        public DiveLogFilterTests()
        {
            TestDives.AddThree(_store);
        }

        /// <summary>
        /// Returns the matching dive numbers in ascending order joined by commas, or an empty
        /// string when none match. A null CurrentFilter lists every dive.
        /// </summary>
        private string Matches(string text)
        {
            _state.SetCurrentFilter(text);
            return string.Join(",", _store.GetDiveLogList(_state.CurrentFilter).Select(d => d.GetDiveNumber()).OrderBy(n => n));
        }

        /// <summary>
        /// Expected sets follow the dive data in TestDives. For "(reef OR hole) AND NOT ben", reef
        /// gives 1 and hole gives 2, and excluding the buddy of dive 2 leaves 1.
        /// </summary>
        [Theory]
        [InlineData("reef", "1")]                  // site, ignoring case
        [InlineData("DAHAB", "2")]                 // location
        [InlineData("anna", "1,3")]                // buddy
        [InlineData("wreck", "3")]                 // notes
        [InlineData("0badf00d", "2")]              // computer serial
        [InlineData("anna bay turtles", "1")]      // words side by side must all match
        [InlineData("reef OR ben", "1,2")]
        [InlineData("NOT anna", "2")]
        [InlineData("(reef OR hole) AND NOT ben", "1")]
        [InlineData("\"blue hole\"", "2")]
        [InlineData("reef or ben", "")]            // keywords only in capitals
        public void PlainWordsAndLogic(string text, string expected)
        {
            Assert.Equal(expected, Matches(text));
        }

        /// <summary>
        /// Depths are 18.2, 42.5 and 31.0 metres and times are 40, 50 and 30 minutes, so "depth
        /// &gt; 30" gives 2,3 and "time &gt;= 40" gives 1,2. Property names ignore case, as "Buddy"
        /// shows.
        /// </summary>
        [Theory]
        [InlineData("depth > 30", "2,3")]
        [InlineData("depth<=18.2", "1")]
        [InlineData("time >= 40", "1,2")]          // minutes
        [InlineData("number != 2", "1,3")]
        [InlineData("year = 2026", "2,3")]
        [InlineData("date = 2026-02-04", "3")]
        [InlineData("date < 2026-02-04", "1,2")]
        [InlineData("site = \"blue hole\"", "2")]
        [InlineData("site = blue", "")]            // = takes the whole value
        [InlineData("site:blue", "2")]             // : contains
        [InlineData("location != bay", "2")]
        [InlineData("Buddy = anna AND depth > 20", "3")]
        [InlineData("computer:1a2b", "1,3")]
        [InlineData("computer = 1A2B3C4D", "1,3")]  // the serial, name or model, each whole
        [InlineData("computer != 1a2b3c4d", "2")]
        public void PropertyComparisons(string text, string expected)
        {
            Assert.Equal(expected, Matches(text));
        }

        /// <summary>
        /// The "(at N)" part is a zero-based character offset. "(reef OR ben" is 12 characters
        /// long, so the missing ')' is reported at 12, the end of the text.
        /// </summary>
        [Theory]
        [InlineData("depth > deep", "'deep' is not a number")]
        [InlineData("date = 2026/02/04", "'2026/02/04' is not a date (yyyy-MM-dd)")]
        [InlineData("site < m", "'<' does not apply to the text property site")]
        [InlineData("colour = red", "Unknown property 'colour'")]
        [InlineData("(reef OR ben", "Missing ')' (at 12)")]
        [InlineData("reef)", "Unexpected ')' (at 4)")]
        [InlineData("depth >", "Missing value after 'depth>' (at 7)")]
        [InlineData("\"blue hole", "Missing closing quote (at 0)")]
        [InlineData("reef AND", "Missing term at the end (at 8)")]
        [InlineData("OR reef", "Missing term before 'OR' (at 0)")]
        [InlineData("()", "Missing term before ')' (at 1)")]
        public void SyntaxAndMeaningErrors(string text, string message)
        {
            var error = Assert.Throws<DiveLogFilterParseException>(() => new TextDiveLogFilter(text));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void TextThatDoesNotParseIsSearchedWholeAndEmptyTextShowsAll()
        {
            // Five changes follow (three through Matches, then one set and one clear), and each
            // raises the event once, including the whitespace-only one.
            var raised = new List<System.Func<DiveLog, bool>>();
            _state.OnFilterChanged += raised.Add;

            // "depth >" fails to parse, so it is searched as literal text, which no dive contains.
            // "deco: 5" is taken the same way, since no property is named deco, and it matches the
            // notes of dive 3.
            Assert.Equal("", Matches("depth >"));
            Assert.Equal("3", Matches("deco: 5"));
            // The raw text is kept even when it did not parse.
            Assert.Equal("deco: 5", _state.CurrentFilterText);
            // Whitespace-only text sets no filter at all, and the store then returns every dive.
            Assert.Equal("1,2,3", Matches("   "));
            Assert.Null(_state.CurrentFilter);
            _state.SetCurrentFilter("reef");
            _state.ClearCurrentFilter();
            Assert.Null(_state.CurrentFilter);
            Assert.Equal(5, raised.Count);
            Assert.Null(raised.Last());
        }
    }
}
