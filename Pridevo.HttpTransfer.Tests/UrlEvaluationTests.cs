using System;
using Pridevo.HttpTransfer.Shared.Entities;
using Xunit;

namespace Pridevo.HttpTransfer.Tests;

public class UrlEvaluationTests
{
    [Fact]
    public void DateParameterIsReplacedByItsEscapedValue()
    {
        var entity = new HttpConnectionEntity
        {
            UrlTemplate = "http://127.0.0.1/files/{day}.csv?day={day}",
            DateTimeParameters = { new DateTimeUrlParameter { Name = "{day}", Value = "14/12 2026", DateTimeFormat = "dd/MM yyyy" } },
        };

        Assert.Equal("http://127.0.0.1/files/14%2F12%202026.csv?day=14%2F12%202026", entity.EvaluateUrl().AbsoluteUri);
    }

    [Theory]
    [InlineData("Date Local", false)]
    [InlineData("Date Universal", true)]
    public void MacroIsTheClockWithDaysThenHoursThenMinutesAdded(string macro, bool universal)
    {
        var entity = new HttpConnectionEntity
        {
            UrlTemplate = "http://127.0.0.1/?at={at}",
            DateTimeMacroParameters =
            {
                new DateTimeMacroUrlParameter
                {
                    Name = "{at}", Value = macro, DateTimeFormat = "yyyyMMddHHmm",
                    DaysOffset = -1, HoursOffset = 2, MinutesOffset = 30,
                },
            },
        };

        string Expected() => (universal ? DateTime.UtcNow : DateTime.Now)
            .AddDays(-1).AddHours(2).AddMinutes(30).ToString("yyyyMMddHHmm");
        var before = Expected();
        var url = entity.EvaluateUrl().AbsoluteUri;
        var after = Expected();

        Assert.Contains(url, new[] { $"http://127.0.0.1/?at={before}", $"http://127.0.0.1/?at={after}" });
    }

    [Fact]
    public void UnknownMacroIsReplacedByNothing()
    {
        var entity = new HttpConnectionEntity
        {
            UrlTemplate = "http://127.0.0.1/?at={at}",
            DateTimeMacroParameters = { new DateTimeMacroUrlParameter { Name = "{at}", Value = "Date Martian", DateTimeFormat = "yyyy" } },
        };

        Assert.Equal("http://127.0.0.1/?at=", entity.EvaluateUrl().AbsoluteUri);
    }

    [Fact]
    public void UrlThatIsNotAbsoluteThrows()
    {
        var entity = new HttpConnectionEntity { UrlTemplate = "files/{day}.csv" };

        Assert.Throws<UriFormatException>(() => entity.EvaluateUrl());
    }
}
