/*
 * Converts between a tagged string and a WPF FlowDocument for data binding. Convert finds
 * span-tagged text (highlighted with a style from a shared resource dictionary), bold-span-tagged
 * text and <br/> markers, and turns each into a Run. It sorts those runs by where they stood,
 * strips the tags, then walks the remaining text from the front. Gaps become plain runs and the
 * prepared runs are added in turn, all in one paragraph. ConvertBack reads only the document's
 * plain text back, so the formatting is not turned back into tags.
 */
using Telbeno.Lmo.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Class for converting string into flowdocument and vice versa
    /// </summary>
    public class MarkupConverter : IValueConverter
    {
        private enum TextStyle
        {
            None,
            Underline,
            Italics,
        }

        /// <summary>
        /// Resource Dictionary Styles
        /// </summary>
        static ResourceDictionary resourceStyles;
        #region Interface IValueConverter Members
        /// <summary>
        /// Returns a FlowDocument for any input: null, non-string or empty values give an empty
        /// document. Any exception is logged and leaves the document without the paragraph, since
        /// that is added only as the last step.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //Default it to the empty doc in case anything fails.  
            FlowDocument flowDocument = new FlowDocument();

            try
            {
                string stringValue = value as string;

                if (!string.IsNullOrEmpty(stringValue))
                {
                    //Added new fix for PLV-11647
                    System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("(?<=" + ConstantResources.SpanTagBegin + ")" + "(?<removal>(.*?))" + "(?=" + ConstantResources.SpanTagEnd + ")");
                    // Each pattern is a lookbehind for the opening tag, a lazy group and a
                    // lookahead for the closing tag. A match therefore holds only the inner text,
                    // ends at the first closing tag after its opening tag, and its Index is where
                    // that inner text starts in the original string.
                    System.Text.RegularExpressions.Regex rgx1 = new System.Text.RegularExpressions.Regex("(?<=" + ConstantResources.BoldSpanTagBegin + ")" + "(?<boldspan>(.*?))" + "(?=" + ConstantResources.SpanTagEnd + ")");
                    System.Text.RegularExpressions.MatchCollection matches = rgx.Matches(stringValue);
                    System.Text.RegularExpressions.MatchCollection boldmatches = rgx1.Matches(stringValue);
                    //find and replace every word in span tag as style run and rembove span tags
                    Paragraph paragraph = new Paragraph();
                    List<Run> runs = new List<Run>();
                    // where each run stands in the text, so that they are taken in that order
                    Dictionary<Run, int> positions = new Dictionary<Run, int>();
                    
                    // Loaded on the first non-empty conversion and then shared by every instance,
                    // since the field is static; the pack URI points into Themes/Common.xaml of
                    // the Telbeno.Lmo.Gadgets assembly.
                    if (resourceStyles == null)
                    {
                        resourceStyles = new ResourceDictionary();
                        resourceStyles.Source = new Uri("/Telbeno.Lmo.Gadgets;component/Themes/Common.xaml", UriKind.RelativeOrAbsolute);
                    }
                    #region Added new fix for PLV-11647
                    if (boldmatches.Count > 0)
                    {
                        foreach (System.Text.RegularExpressions.Match boldmatch in boldmatches)
                        {
                            string s = boldmatch.Groups["boldspan"].Value;
                            Run bold = new Run { Text = s, FontWeight = FontWeights.Bold };
                            runs.Add(bold);
                            positions[bold] = boldmatch.Index;
                        }
                    }
                    #endregion
                    // Each <br/> gets a placeholder run holding the tag text itself; searching
                    // again from the previous hit plus one finds every occurrence, e.g.
                    // "a<br/>b<br/>" gives positions 1 and 7.
                    for (int lineBreakAt = stringValue.IndexOf("<br/>"); lineBreakAt >= 0; lineBreakAt = stringValue.IndexOf("<br/>", lineBreakAt + 1))
                    {
                        Run lineBreak = new Run("<br/>");
                        runs.Add(lineBreak);
                        positions[lineBreak] = lineBreakAt;
                    }
                    if (matches.Count > 0)
                    {
                        foreach (System.Text.RegularExpressions.Match match in matches)
                        {
                            string z = match.Groups["removal"].Value;
                            // If the dictionary has no RunStyleYellow style, the as-cast leaves
                            // Style null and the run keeps the default look.
                            Run highlighted = new Run { Text = z, Style = resourceStyles["RunStyleYellow"] as Style };
                            runs.Add(highlighted);
                            positions[highlighted] = match.Index;
                        }
                    }
                    // Ordering by original index lets the loop below consume the text strictly
                    // left to right, whatever order the three kinds were collected in.
                    runs.Sort((first, second) => positions[first].CompareTo(positions[second]));
                    // After this only plain text and <br/> markers are left, which is what the run
                    // texts are matched against.
                    stringValue = stringValue.Replace(ConstantResources.SpanTagBegin, string.Empty).Replace(ConstantResources.SpanTagEnd, string.Empty).Replace(ConstantResources.BoldSpanTagBegin, string.Empty).Replace(ConstantResources.SpanTagEnd, string.Empty);
                    //Added new fix for PLV-11647
                    foreach (Run item in runs)
                    {
                        // Worked example: with "Hello World!" left and a highlighted run "World",
                        // start is 6, so "Hello " becomes a plain run and is cut away. The next
                        // search gives 0, so the styled run is added and its five characters are
                        // removed, and the "!" left over is appended after the loop.
                        int start = stringValue.IndexOf(item.Text);
                        // A -1 result, run text not found, skips both branches, so that run
                        // produces no output.
                        if (start > 0)
                        {
                            string text = stringValue.Substring(0, start);
                            
                            // A gap that is exactly one <br/> marker is output as a line break
                            // rather than the literal tag.
                            if(text.Equals("<br/>",StringComparison.CurrentCultureIgnoreCase))
                            {
                                paragraph.Inlines.Add(new Run("\r\n"));
                            }
                            else
                            {
                                paragraph.Inlines.Add(new Run(text));
                            }
                            //special removal
                            stringValue = stringValue.Remove(0, start);

                            start = stringValue.IndexOf(item.Text);
                        }
                        if (start.Equals(0))
                        {                            
                            // Placeholder runs for <br/> are replaced by a new-line run; the
                            // placeholder itself is never added to the paragraph.
                            if (item.Text.Equals("<br/>",StringComparison.CurrentCultureIgnoreCase))
                            {
                                paragraph.Inlines.Add(new Run("\r\n"));
                            }
                            else 
                            {
                                paragraph.Inlines.Add(item);
                                
                            }
                            stringValue = stringValue.Remove(0, item.Text.Length);
                        }
                    }

                    // Whatever follows the last run is kept, and a paragraph with no inlines still
                    // gets one run, possibly empty.
                    if (paragraph.Inlines.Count.Equals(0) || stringValue.Length>0)
                    {
                        paragraph.Inlines.Add(new Run(stringValue));
                    }
                    
                    //Now the body.
                    flowDocument.Blocks.Add(paragraph);
                }
            }
            catch (Exception exc)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(exc);
            }

            return flowDocument;
        }

        /// <summary>
        /// Only the text comes back: bold and highlight styles are not written back as tags, and
        /// the new-line runs come back as line-break text rather than &lt;br/&gt;.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //The Flowdocument we are converting back to the string
            FlowDocument flowDocument =value as FlowDocument;
            
            //Take the plain text of the whole document
            TextRange range = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            string strTemp = range.Text;
            // When the text ends with ConstantResources.NewLineCharacter, everything from its last
            // occurrence is removed, which is just that trailing marker because the string ends
            // with it.
            if (strTemp.EndsWith(ConstantResources.NewLineCharacter))
            {
                strTemp = strTemp.Remove(strTemp.LastIndexOf(ConstantResources.NewLineCharacter));
            }
            
            return strTemp;
        }
        #endregion
    }
}
