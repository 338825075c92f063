/*
 * Integration tests that request Default.aspx through the shared PageHost and check both the
 * script it renders and its answers to callbacks. The page must hold one JavaScript function per
 * own public method, which sends "Name;arg;..." through WebForm_DoCallback. Callbacks answer "0|"
 * followed by the result, text starting with "e" on bad input, and an empty result for void
 * methods or names that are not the page's own.
 */
using Xunit;

namespace EvreTix.Tests
{
    public class PageTests
    {
        /// <summary>
        /// Every test uses the same host, because Instance creates it only once.
        /// </summary>
        private readonly PageHost host = PageHost.Instance;

        [Fact]
        public void PageWritesFunctionForEachOwnPublicMethod()
        {
            string page = this.host.Get("Default.aspx", "");

            // Each argument is URI-encoded on the client and joined with ';' after the method
            // name, the same form Callback sends.
            Assert.Contains("function Add(a,b){var inner_arg='Add'+';'+encodeURIComponent(a)+';'+encodeURIComponent(b);", page);
            Assert.Contains("WebForm_DoCallback('ajax',inner_arg,AddCallback,", page);
            Assert.Contains("function Greet(name){var inner_arg='Greet'+';'+encodeURIComponent(name);", page);
            // With no parameters the argument is the method name alone.
            Assert.Contains("function Recall(){var inner_arg='Recall';", page);
            //a void method calls the default callback, so that the page needs none
            Assert.Contains("WebForm_DoCallback('ajax',inner_arg,function RememberCallback(inner_arg){},null,", page);
            //methods that Page has: listed, and not listed
            Assert.DoesNotContain("function DataBind(", page);
            // GetRouteUrl comes from Page, and no function is written for it.
            Assert.DoesNotContain("function GetRouteUrl(", page);
        }

        [Fact]
        public void CallbackAnswersResult()
        {
            // "Add;2;3" runs Add with 2 and 3, and the result 5 follows the "0|" prefix.
            Assert.Equal("0|5", this.host.Callback("Add;2;3"));
            //an empty or encoded ';'-holding argument keeps its place
            Assert.Equal("0|Hello, ", this.host.Callback("Greet;"));
            // The encoded "%3B" still counts as text when the argument is split, so "a;b" arrives
            // as a single argument.
            Assert.Equal("0|Hello, a;b", this.host.Callback("Greet;a%3Bb"));
        }

        [Fact]
        public void CallbackRunsVoidMethod()
        {
            // Remember returns nothing, so the body is empty; Recall then answers 7, so the value
            // outlives the request that stored it.
            Assert.Equal("0|", this.host.Callback("Remember;7"));
            Assert.Equal("0|7", this.host.Callback("Recall"));
        }

        [Fact]
        public void BadInputAnswersError()
        {
            // "x" cannot become the Int32 that Add needs, so the answer starts with "e" and names
            // that type.
            string unparsable = this.host.Callback("Add;x;3");
            Assert.StartsWith("e", unparsable);
            Assert.Contains("cannot transform the input value to method. need type = Int32", unparsable);

            // Too few arguments give a different message than an argument that fails to parse.
            string missing = this.host.Callback("Add;2");
            Assert.StartsWith("e", missing);
            Assert.Contains("input parameters do not fit for the method.", missing);

            // A void method whose argument fails to parse reports through its own message.
            string voidUnparsable = this.host.Callback("Remember;x");
            Assert.StartsWith("e", voidUnparsable);
            Assert.Contains("cannot set value for the method", voidUnparsable);
        }

        [Fact]
        public void NameNotOwnMethodAnswersNothing()
        {
            // Page's own methods and unknown names raise no error; they answer "0|" with an empty
            // body, just as a void method does.
            Assert.Equal("0|", this.host.Callback("DataBind"));
            Assert.Equal("0|", this.host.Callback("GetRouteUrl;x"));
            Assert.Equal("0|", this.host.Callback("Missing;1"));
        }
    }
}
