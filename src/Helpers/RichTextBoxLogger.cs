/*
 * Appends one WPF paragraph per message to a RichTextBox document. Info, Success, Warn and Error
 * each build a tag such as "[14:05:09 INFO]" and pass it to Log with a level colour. Log draws the
 * tag in white on that colour, then a space, then the message in light gray. BlankLine adds an
 * empty paragraph of the same line height. Every call changes the control's document, so calls
 * must run on the thread that owns the control.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pridevo.HttpTransfer.Gui.Helpers;

/// <summary>
///     Wrapper around <see cref="RichTextBox"/> control that when logging writes a message to
///     the rich text box control separate with message type and a point in time when the message
///     was received.
/// </summary>
public sealed class RichTextBoxLogger
{
    /// <summary>
    /// The control whose document receives every paragraph; the logger never replaces it.
    /// </summary>
    private readonly RichTextBox _richTextBox;

    private readonly Brush _defaultLogTypeForeground;
    private readonly Brush _defaultMessageForeground;

    public RichTextBoxLogger(RichTextBox richTextBox)
    {
        _richTextBox = richTextBox;
        _defaultLogTypeForeground = Brushes.White;
        _defaultMessageForeground = Brushes.LightGray;
    }

    public void Info(string message)
    {
        // HH is the 24-hour clock, so a message logged at 2:05:09 PM is tagged "[14:05:09 INFO]".
        Log(
            $"[{DateTime.Now:HH:mm:ss} INFO]",
            _defaultLogTypeForeground,
            Brushes.DarkBlue,
            _defaultMessageForeground,
            message);
    }

    public void Success(string message)
    {
        Log(
            $"[{DateTime.Now:HH:mm:ss} SUCCESS]",
            _defaultLogTypeForeground,
            Brushes.Green,
            _defaultMessageForeground,
            message);
    }

    public void Warn(string message)
    {
        Log(
            $"[{DateTime.Now:HH:mm:ss} WARNING]",
            _defaultLogTypeForeground,
            Brushes.DarkOrange,
            _defaultMessageForeground,
            message);
    }

    public void Error(string message)
    {
        Log(
            $"[{DateTime.Now:HH:mm:ss} ERROR]",
            _defaultLogTypeForeground,
            Brushes.Red,
            _defaultMessageForeground,
            message);
    }

    public void BlankLine()
    {
        // Uses the same LineHeight as log paragraphs so the spacing stays even.
        var paragraph = new Paragraph
        {
            LineHeight = 2,
        };

        paragraph.Inlines.Add(string.Empty);

        _richTextBox.Document.Blocks.Add(paragraph);
    }

    private void Log(
        string logType,
        Brush logTypeForeground,
        Brush logTypeBackground,
        Brush logMessageForeground,
        string message)
    {
        // The tag is a separate Run so its background colour covers only the tag and not the
        // message.
        var type = new Run(logType)
        {
            Background = logTypeBackground,
            Foreground = logTypeForeground,
        };

        var text = new Run(message)
        {
            Foreground = logMessageForeground,
        };

        var paragraph = new Paragraph
        {
            LineHeight = 2,
        };

        paragraph.Inlines.Add(type);
        paragraph.Inlines.Add(" ");
        paragraph.Inlines.Add(text);

        // Nothing here removes old paragraphs, so the document grows with every call.
        _richTextBox.Document.Blocks.Add(paragraph);
    }
}
