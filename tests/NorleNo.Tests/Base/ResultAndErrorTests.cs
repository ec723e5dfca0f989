using System;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class ResultAndErrorTests
    {
        [Fact]
        public void OkErrorIsOkUnderEveryName()
        {
            Assert.True(CyErr.Ok.IsOk);
            Assert.False(CyErr.Ok.IsNotOk);
            Assert.True(CyErr.OK.IsOK);
        }

        [Fact]
        public void ErrorCarriesItsFormattedMessage()
        {
            var err = new CyErr("file {0} has {1} lines", "a.c", 3);
            Assert.True(err.IsNotOk);
            Assert.Contains("a.c has 3 lines", err.Message);
        }

        [Fact]
        public void ErrorFromExceptionIsNotOk()
        {
            var err = new CyErr(new InvalidOperationException("boom"));
            Assert.True(err.IsNotOk);
            Assert.Contains("boom", err.Message);
        }

        [Fact]
        public void ResultWithValueIsOk()
        {
            var r = new CyRsltOrErr<int>(42);
            Assert.True(r.IsOk);
            Assert.Equal(42, r.Value);
            Assert.True(r.Error.IsOk);
        }

        [Fact]
        public void ResultWithErrorRefusesItsValue()
        {
            var r = new CyRsltOrErr<string>(new CyErr("no such thing"));
            Assert.True(r.IsNotOk);
            Assert.Throws<InvalidOperationException>(() => r.Value);
            Assert.Contains("no such thing", r.Error.Message);
        }

        [Fact]
        public void ResultFromExceptionOrFormatIsAnError()
        {
            Assert.True(new CyRsltOrErr<int>(new ArgumentException("bad")).IsNotOk);
            var r = CyRsltOrErr<int>.GetError("missing {0}", "x");
            Assert.True(r.IsNotOk);
            Assert.Contains("missing x", r.Error.Message);
        }
    }
}
