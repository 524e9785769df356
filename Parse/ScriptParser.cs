/*
 * Collects every distinct quoted string in script text and sorts it by its URL extension into
 * script, picture, stylesheet or page lists; a string whose extension fits none of these is
 * dropped.
 */
using System.Linq;
using System.Text.RegularExpressions;
using DwrUtility;
using Tool.Models;

namespace Tool.Parse
{
    /// <summary>
    /// 脚本中的链接
    /// </summary>
    internal class ScriptParser
    {
        /// <summary>
        /// Group 1 captures the opening quote and \1 needs the same quote to close it; the body can
        /// hold no quote or line break.
        /// </summary>
        private static readonly Regex Quoted = new Regex(@"([""'])([^""'\r\n]+?)\1");

        internal static ScriptStrings GetStrings(string js)
        {
            var jdl = new ScriptStrings();
            foreach (var value in Quoted.Matches(js ?? "").Select(m => m.Groups[2].Value).Distinct())
            {
                // Lower-cased, so "APP.JS" counts as js.
                var extension = value.GetUrlExtension()?.ToLower();
                if (extension == "js") { jdl.Js.Add(value); }
                else if (RawHtmlMatcher.PictureExtensions.Contains(extension)) { jdl.Picture.Add(value); }
                else if (extension == "css") { jdl.Css.Add(value); }
                else if (extension == "html" || extension == "htm") { jdl.Page.Add(value); }
            }

            return jdl;
        }
    }
}
