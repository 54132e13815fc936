using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace RaldeZo.Tests
{
    public class ObjectAndStringTests
    {
        public class Customer
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public string Note { get; set; }
        }

        private static readonly Customer Before = new Customer { Name = "สมชาย", Age = 30, Note = "a" };
        private static readonly Customer After = new Customer { Name = "สมชาย", Age = 31, Note = "b" };

        [Fact]
        public void ObjectsAreComparedAndTrimmed()
        {
            // Without a selector there is one entry per public property, in declaration order.
            // Each entry carries the name, the type name, both values and an equality flag.
            var all = Before.CompareTo(After);
            Assert.Equal(new[] { "Name:True", "Age:False", "Note:False" }, all.Select(c => c.Name + ":" + c.IsEqual));
            Assert.Equal("Int32", all[1].DataType);
            Assert.Equal(new object[] { 30, 31 }, new[] { all[1].SourceValue, all[1].TargetValue });
            // A selector narrows the result to the members it names, whether as an anonymous type
            // or as a single member access.
            Assert.Equal(new[] { "Name", "Age" }, Before.CompareTo(After, c => new { c.Name, c.Age }).Select(c => c.Name));
            Assert.Equal(new[] { "Note" }, Before.CompareTo(After, c => c.Note).Select(c => c.Name));
            Assert.Equal(new[] { "Age" }, Before.CompareTo(After, c => c.Age).Select(c => c.Name));
            // CompareToIgnore keeps only the members the selector does not name.
            Assert.Equal(new[] { "Note" }, Before.CompareToIgnore(After, c => new { c.Name, c.Age }).Select(c => c.Name));

            var customer = new Customer { Name = "  สมชาย ", Note = null };
            // Every string property is trimmed in place, and null strings stay null.
            customer.TrimAllString();
            Assert.Equal("สมชาย", customer.Name);
            Assert.Null(customer.Note);
        }

        [Fact]
        public void ComparisonsRejectUnknownOrMissingInput()
        {
            Assert.Throws<ArgumentNullException>(() => ((Customer)null).CompareTo(After));
            Assert.Throws<ArgumentNullException>(() => Before.CompareToIgnore(null));
            // Naming a member the type lacks throws InvalidOperationException. CompareToIgnore
            // needs an anonymous-type selector and throws InvalidCastException on a single member.
            // A constant selector gives an empty list.
            Assert.Throws<InvalidOperationException>(() => Before.CompareTo(After, c => new { Other = c.Name }));
            Assert.Throws<InvalidOperationException>(() => Before.CompareToIgnore(After, c => new { Other = c.Name }));
            Assert.Throws<InvalidCastException>(() => Before.CompareToIgnore(After, c => c.Name));
            Assert.Empty(Before.CompareTo(After, c => string.Empty));
        }

        [Fact]
        public void PredicatesAreBuilt()
        {
            // True seeds an AND chain and False an OR chain, so the seed never changes the
            // outcome.
            var between = PredicateBuilder.True<int>().And(n => n > 1).And(n => n < 5).Compile();
            var either = PredicateBuilder.False<int>().Or(n => n == 2).Or(n => n == 7).Compile();
            Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 10).Where(between));
            Assert.Equal(new[] { 2, 7 }, Enumerable.Range(0, 10).Where(either));
        }

        [Fact]
        public void StringHelpers()
        {
            Assert.True("café".IsValidLatin1());
            Assert.False("ภาษาไทย".IsValidLatin1());
            Assert.Equal("a b", "  a b ".TrimOrNull());
            Assert.Null(((string)null).TrimOrNull());
            // Only the text after the last dot is taken. No dot, or null, gives an empty string.
            Assert.Equal("pdf", "report.2024.pdf".ToFileExt());
            Assert.Equal("", "README".ToFileExt());
            Assert.Equal("", ((string)null).ToFileExt());
        }

        [Fact]
        public void WorkRunsOffTheCallingThread()
        {
            int caller = Thread.CurrentThread.ManagedThreadId;
            var worker = AsyncHelper.RunAsync(() => Thread.CurrentThread.ManagedThreadId);
            // RunAsync has to move the work to another thread. The 42 checks that the return value
            // comes back unchanged.
            Assert.NotEqual(caller, worker.Result);
            Assert.Equal(42, AsyncHelper.RunAsync(() => 42).Result);
        }
    }
}
