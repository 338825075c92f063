/*
 * Unit tests for two helpers: MethodReflector, which finds methods of a type by name and invokes
 * them with text arguments, and ParserHelper, which turns text into a requested type. The nested
 * Base and Sample classes give the reflector public methods, a void method and private methods
 * declared on a base class to look up.
 */
using System;
using EvreTix.Reflection;
using EvreTix.Tools;
using Xunit;

namespace EvreTix.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Base holds private methods so the tests can check that lookups on Sample also reach
        /// private members declared on its base class.
        /// </summary>
        public class Base
        {
            /// <summary>
            /// Note writes here, so the test can observe a call made through SetValue, which gives
            /// back no value of its own.
            /// </summary>
            public int Noted;

            private int Twice(int n)
            {
                return 2 * n;
            }

            private void Note(int n)
            {
                this.Noted = n;
            }
        }

        public class Sample : Base
        {
            public int Add(int a, int b)
            {
                return a + b;
            }

            public void Clear()
            {
            }

            public string Describe(DayOfWeek day, object note)
            {
                return day + " " + note;
            }
        }

        [Fact]
        public void MethodReflectorCallsByNameWithText()
        {
            Sample sample = new Sample();

            Assert.Contains("Add", MethodReflector.GetMethods(typeof(Sample)));
            Assert.Equal(new[] { "a", "b" }, MethodReflector.GetArgs(typeof(Sample), "Add"));
            // Twice is private and declared on Base, yet its parameter name is found through
            // typeof(Sample).
            Assert.Equal(new[] { "n" }, MethodReflector.GetArgs(typeof(Sample), "Twice"));
            Assert.True(MethodReflector.HasReturn(typeof(Sample), "Add"));
            Assert.False(MethodReflector.HasReturn(typeof(Sample), "Clear"));
            // An unknown name makes HasReturn throw a plain Exception whose message names the
            // method.
            Assert.Contains("missing method Missing", Assert.Throws<Exception>(() => MethodReflector.HasReturn(typeof(Sample), "Missing")).Message);

            // The texts "2" and "3" are parsed to int for Add's parameters, so the boxed result is
            // the int 5.
            Assert.Equal(5, MethodReflector.GetValue(typeof(Sample), sample, "Add", "2", "3"));
            Assert.Equal(8, MethodReflector.GetValue(typeof(Sample), sample, "Twice", "4"));
            //an enum and an object parameter take the argument as it is
            Assert.Equal("Friday x", MethodReflector.GetValue(typeof(Sample), sample, "Describe", DayOfWeek.Friday, "x"));
            // SetValue serves methods without a return value and reports success with true; "4" is
            // parsed to int before Note stores it.
            Assert.True(MethodReflector.SetValue(sample, "Note", "4"));
            Assert.Equal(4, sample.Noted);
        }

        [Fact]
        public void ParserHelperTurnsTextIntoType()
        {
            object value;
            Assert.True(ParserHelper.TryParse(typeof(int), "42", out value));
            Assert.Equal(42, value);
            // Text that is not an int yields false instead of an exception, and null is refused
            // the same way.
            Assert.False(ParserHelper.TryParse(typeof(int), "x", out value));
            Assert.False(ParserHelper.TryParse(typeof(int), null, out value));
            // A string target takes the text unchanged.
            Assert.True(ParserHelper.TryParse(typeof(string), "text", out value));
            Assert.Equal("text", value);

            bool flag;
            long number;
            Assert.True(ParserHelper.TryParse<bool>("true", out flag));
            Assert.True(flag);
            // "1.5" is not a whole number, so parsing it as long fails.
            Assert.False(ParserHelper.TryParse<long>("1.5", out number));
        }
    }
}
