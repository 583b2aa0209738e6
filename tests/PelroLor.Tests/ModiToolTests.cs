/*
 * Checks that ModiTool.ParseResult turns word boxes into lines in reading order, with their bounds
 * and average height.
 */
using System.Windows;
using PelroLor;
using Xunit;

namespace PelroLor.Tests
{
    public class ModiToolTests
    {
        [Fact]
        public void ParseResult_groups_words_into_lines_in_reading_order()
        {
            // two lines of a 200 x 100 picture; the words come in the OCR's own order, not the reading order
            var modi = new ModiTool("page.jpg")
            {
                width = 200,
                height = 100,
                numOfText = 4,
                wordText = new[] { "world", "Hello", "line", "Second" },
                wordRect = new[]
                {
                    new Int32Rect(70, 10, 50, 20),
                    new Int32Rect(10, 12, 50, 18),
                    new Int32Rect(90, 60, 40, 20),
                    new Int32Rect(10, 60, 70, 22),
                },
            };

            ModiResult result = modi.ParseResult();

            Assert.Equal(2, result.numOfLine);
            Assert.Equal(new[] { " Hello world", " Second line" }, result.lineContent);
            Assert.Equal(new Rect(10, 10, 110, 20), result.lineRect[0]);
            Assert.Equal(new Rect(10, 60, 120, 22), result.lineRect[1]);
            Assert.Equal(new[] { 1, 1, 2, 2 }, result.lineIndex);
            Assert.Equal(20, result.averageTextHeight);

            // no word found: nothing to show
            Assert.Null(new ModiTool("blank.jpg").ParseResult());
        }
    }
}
