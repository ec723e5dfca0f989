/*
 * A result built from an error reports not-ok, throws InvalidOperationException when its value is
 * read, and keeps the error's message.
 */
using System;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ResultAndErrorTests
    {
        [Fact]
        public void ResultWithErrorRefusesItsValue()
        {
            var r = new CyRsltOrErr<string>(new CyErr("no such thing"));
            Assert.True(r.IsNotOk);
            Assert.Throws<InvalidOperationException>(() => r.Value);
            Assert.Contains("no such thing", r.Error.Message);
        }
    }
}
