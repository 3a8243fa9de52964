using System;
using System.Linq;
using System.Windows.Forms;
using LORDELIX.NamedArgs;
using System.Drawing;
namespace LORDELIX.Common
{
   using LORDELIX.WinDLL;
   using System.Diagnostics;
   using System.IO;


   public static class Commons
   {
      public static Point GetCenterLocationIn(IntPtr hwnd, Size size)
      {
         LORDELIX.WinDLL.WinDLL.GetWindowRect(hwnd, out LORDELIX.WinDLL.WinDLL.RECT rc);

         return new Point(rc.Left + (rc.Width - size.Width) / 2,
                          rc.Top + (rc.Height - size.Height) / 2
                         );
      }

      public static Point GetCenterLocationIn(Form parent, Size size)
      {
         return new Point(parent.Left + (parent.Width - size.Width) / 2,
                          parent.Top + (parent.Height - size.Height) / 2
                         );
      }

      public static string Decode64(string instr)
      {
         try
         {
            int len = instr.Length;
            if(len == 0)
            {
               return instr;
            }
            if(len % 2 > 0)
            {
               return instr;// len is not multiple of 2
            }
            if(instr.Substring(1, 1) != "\0")
            {
               return instr;// not a UTF16 units, following byte is NOT zero
            }

            string ret = "";

            for(int i = 0; i < len; i += 2)
            {
               ret += instr.Substring(i, 1);
            }

            return ret;
         }
         catch
         {

         }
         return instr;
      }
      


      //==================================================
      #region Value conversion, to/from string
      //==================================================

      public static bool IsContainingOnly(in string value, string chars)
      {// check that string only contains chars in char-array

         if(value == null || chars == null)
         {
            return false;
         }

         int len = value.Length;

         for(int i = 0; i < len; i++)
         {
            string s = value.Substring(i, 1);
            if(chars.IndexOf(s) < 0)
            {
               return false;
            }
         }

         return true;
      }

      public static bool IsNumericUInt(string value)
      {
         return (IsContainingOnly(in value, "0123456789"));
      }

      public static bool IsNumericInt(string value)
      {
         return (IsContainingOnly(in value, "+-01234567890"));
      }

      public static bool IsNumericFloat(string value)
      {
         return (IsContainingOnly(in value, "+-.01234567890"));
      }


      public static int ToInt(string value, int defaultvalue = 0)
      {
         try
         {
            return Convert.ToInt32(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static int ToInt(uint value, int defaultvalue = 0)
      {
         try
         {
            return Convert.ToInt32(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static uint ToUInt(string value, uint defaultvalue = 0)
      {
         try
         {
            return Convert.ToUInt32(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static uint ToUInt(int value, uint defaultvalue = 0)
      {
         try
         {
            return Convert.ToUInt32(value);
         }
         catch
         {
            return defaultvalue;
         }
      }


      public static double ToDouble(string value, double defaultvalue = 0)
      {
         try
         {
            return Convert.ToDouble(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static long ToLong(string value, long defaultvalue = 0)
      {
         try
         {
            return Convert.ToInt64(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static long ToLong(ulong value, long defaultvalue = 0)
      {
         try
         {
            return Convert.ToInt64(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static ulong ToULong(string value, ulong defaultvalue = 0)
      {
         try
         {
            return Convert.ToUInt64(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      public static ulong ToULong(long value, ulong defaultvalue = 0)
      {
         try
         {
            return Convert.ToUInt64(value);
         }
         catch
         {
            return defaultvalue;
         }
      }

      #endregion

      //==================================================
      #region String manipulation
      //==================================================

      public static bool IsEmpty(string value)
      {
         return (string.IsNullOrEmpty(value));
      }

      public static void DebugOut(string value, bool msgbox = false)
      {
#if MT_INDICATOR_DEBUG
         Debug.WriteLine(value);
         if (msgbox)
         {
            MessageBox.Show(value);
         }
#endif
      }

      public static string InsertBreaks(string value, int insertafter = 50)
      {
         var args = new CArgs(value, " ");

         string outvalue = "";
         string word = args.Get<string>(-1);
         int linelen = 0;

         /* compile list of words, insert word breaks destems from specified maximum line length */
         while (word != null)
         {
            int wordlen = word.Length;

            /* must insert line break? */
            if (linelen + wordlen > insertafter && linelen > 0)
            {
               outvalue += '\n';   // insert line break in copied text
               linelen = 0;
            }
            /* pend word and a word separator to the list */
            outvalue += word + ' ';

            linelen += wordlen + 1;

            /* get next word in list */
            word = args.Get<string>(-1);
         }
         return outvalue;
      }

      public static string GetInitialLetters(this string value)
      {
         return new string(value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
        .Where(x => x.Length >= 1 && char.IsLetter(x[0]))
        .Select(x => char.ToUpper(x[0]))
        .ToArray());
      }


      #endregion

      //==================================================
      #region Sounds
      //==================================================
      public static void PlayEmbeddedSound(string resourceName)
      {
         try
         {
            using (Stream resource = System.Reflection.Assembly.GetExecutingAssembly()
                                           .GetManifestResourceStream(resourceName))
            {
               if (resource == null)
                  return;

               using (var player = new System.Media.SoundPlayer(resource))
               {
                  try
                  {
                     player.Play(); // non-blocking
                  }
                  catch
                  {
                     // ignore
                  }
               }
            }
         }
         catch
         {
            // ignore
         }
      }

      #endregion

      //==================================================
      #region HTTP
      //==================================================

      public static string HTTPReadTextFile(string url, bool extractbody = true)
      {
         string content = LORDELIX.Internet.HTTP.Get(url);

         if (extractbody)
         {
            return HTMLExtractBody(content);
         }
         return content;
      }

      public static bool HTTPDownload(string fromurl, string target)
      {
         return (Internet.HTTP.DownLoad(target, fromurl));
      }

      public static string HTMLExtractBody(string content, bool removeemptylines = true)
      {
         if(content == null)
         {
            return content;
         }
         int i1 = content.IndexOf("<body>");
         int i2 = content.IndexOf("</body");

         if (i1 <0 || i2 <=i1)
         {
            return content;
         }

         content = content.Substring(i1 + 6, i2 - i1 - 6);

         if (removeemptylines)
         {
            CArgs args = new CArgs(content, "\n");

            content = "";

            string line = args.Get<string>(-1);
            while (line != null)
            {
               line = line.Replace("\r", "");
               if (line != "")
               {
                  if(content != "")
                  {
                     content += "\r\n" + line;
                  }
                  else
                     content += line;
               }
               line = args.Get<string>(-1);
            }

         }

         return content;
      }

      #endregion

      //==================================================
      #region MetaTrader
      //==================================================

      public static string GetMTCommonFolder()
      {
         try
         {
            return (AddEndSlash(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\MetaQuotes\Terminal\Common", "\\"));
         }
         catch
         {
            // do nothing
         }
         return null;
      }

      #endregion

      //==================================================
      #region Files / urls
      // file / path handling - works for both file paths and urls
      // Basic definitions: 
      //    Local file path on disk have '\' as subsrate delimiter only.
      //    Url's use '/', but may also use '\' a substrate delimiter.
      //==================================================

      /*
       *  Ensure that path or url ends by the given slash, '\' (for local file path) or '/' (for url)
       */
      public static string AddEndSlash(string str, string slash = "/")
      {
         if (str == null)
         {
            return slash;
         }
         if (str == "")
         {
            return slash;
         }

         int len = slash.Length;

         if (str.Substring(str.Length - len, len) != slash)
         {
            str += slash;
         }

         return (str);
      }


      public static string RemoveEndSlash(string str, string slash = "/")
      {
         if (str == null)
         {
            return slash;
         }
         if (str == "")
         {
            return slash;
         }

         int len = slash.Length;

         if (str.Substring(str.Length - len, len) == slash)
         {
            str = str.Substring(0, str.Length - 1);
         }

         return (str);

      }

      public static string RemoveLeadSlash(string str, string slash = "/")
      {
         if (str == null)
         {
            return null;
         }
         if (str == "")
         {
            return null;
         }
         int len = slash.Length;

         if (str.Substring(0, len) == slash)
         {
            str = str.Substring(len);
         }
         return (str);
      }

      // get path or filename from path or url
      // parts: Name      = filename (name with suffix)
      //        Bassename = filename (name only, no suffix)
      //        Suffix    = filename (suffix only)
      //        Path      = path or url containing filename
      //
      // all parts are returned without any end or lead slashes '\', '/'.
      //

      public enum FileName { Name = 0, Basename = 1, Suffix = 2, Path = 3 };

      public static string GetFileName(string path_or_url, FileName part = FileName.Name)
      {
         if (path_or_url == null)
         {
            return null;
         }

         bool isurl = IsUrl(path_or_url);
         int skip_instart = isurl ? 7 : 3;
         string clean_path_or_url = SafeUrl(path_or_url);

         if (clean_path_or_url == null)
         {
            return null;
         }

         bool containspathseparator = (clean_path_or_url.IndexOf("/") >= 0);
         string path = containspathseparator ? clean_path_or_url : null;
         string filename = containspathseparator ? null : clean_path_or_url;

         if (containspathseparator)
         {
            for (int i = clean_path_or_url.Length - 1; i > skip_instart; i--)
            {// scan for path separator
               if (i == 0)
               {
                  return clean_path_or_url;
               }
               if ((clean_path_or_url.Substring(i, 1) == "/"))
               {
                  filename = (i == clean_path_or_url.Length - 1) ? null : clean_path_or_url.Substring(i + 1);
                  path = (i == 0) ? null : clean_path_or_url.Substring(0, i);
                  break;
               }
            }
         }

         // Current disken = 'path', if requested return
         if (part == FileName.Path)
         {
            if (!isurl)
            {
               return SafePath(path);
            }
            return path;
         }

         if (part == FileName.Name)
         {
            return filename;
         }

         // from here isolate basename and suffix
         bool containsfilename = (filename != null && filename.IndexOf(".") >= 0);
         string basename = filename;
         string suffix = null;
         if (containsfilename)
         {// scan for suffix separator
            for (int i = filename.Length - 1; i >= 0; i--)
            {
               if (filename.Substring(i, 1) == ".")
               {
                  suffix = (i == filename.Length - 1) ? null : filename.Substring(i + 1);
                  basename = (i == 0) ? null : filename.Substring(0, i);
                  break;
               }
            }
         }

         if (part == FileName.Basename)
         {
            return basename;
         }

         return suffix;
      }

      public static string GetDirectoryName(string path)
      {
         return GetFileName(path_or_url: path, part: FileName.Path);
      }

      public static bool IsDirectory(string path)
      {
         try
         {
            return System.IO.Directory.Exists(SafePath(path));
         }
         catch
         {
            return (false);
         }
      }


      public static bool CopyFile(string source, string target)
      {
         try
         {
            source = SafePath(source);
            target = SafePath(target);
            if (!File.Exists(source))
            {
               return false;
            }

            DeleteFile(target);
            try
            {
               Directory.CreateDirectory(GetDirectoryName(target));
            }
            catch
            {
               // foreget, probably nothing
            }
            File.Copy(source, target);
            return true;
         }
         catch
         {
            return (false);
         }
      }

      public static bool DeleteFile(string path)
      {
         try
         {
            File.Delete(SafePath(path));
            return true;
         }
         catch
         {
            return (false);
         }
      }



      public static bool IsUrl(string url)
      {
         if (url == null)
         {
            return false;
         }
         
         url = SafeUrl(url);

         if ((url.IndexOf("://") > 0) || (url.IndexOf(":") != 1 && url.IndexOf("//") != 0))
         {
            return true;
         }

         return false;
      }

      public static bool IsContainingFilename(string path_or_url) // returns TRUE if url/or path contains a filename
      {
         return (GetFileName(path_or_url) != null);
      }

      public static string SafePath(string path, string add1 = null, string add2 = null)
      {
         if (add1 != null)
         {
            path += '\\' + add1;
         }
         if (add2 != null)
         {
            path += '\\' + add2;
         }
         return _CleanName(path, false);
      }

      public static string SafeUrl(string url, string add1 = null, string add2 = null)
      {
         if (add1 != null)
         {
            url += '/' + add1;
         }
         if (add2 != null)
         {
            url += '/' + add2;
         }
         if (url == null)
         {
            return null;
         }
         // preserve protokol
         int i = url.IndexOf("://");
         string protokol = "";
         if (i >= 0)
         {
            protokol = url.Substring(0, i + 3);
            url = url.Substring(i + 3);
         }

         url = _CleanName(url, true);

         return (protokol + url);
      }

      private static string _CleanName(string path_or_url, bool isurl)
      {
         if (path_or_url == null)
         {
            return null;
         }
         if (path_or_url.Length == 0)
         {
            return "";
         }

         string cor = isurl ? "/" : "\\";
         string err = isurl ? "\\" : "/";
         string errerr = cor + cor;

         // clean up string - make sure '\' = only substrate separator; a local path's leading
         // double separator (a network share) stays
         path_or_url = path_or_url.Replace(err, cor);
         string share = !isurl && path_or_url.StartsWith(errerr) ? cor : "";
         path_or_url = path_or_url.Replace(errerr, cor);
         path_or_url = path_or_url.Replace(errerr, cor);
         path_or_url = path_or_url.Replace(errerr, cor);

         // remove any ending separator char
         if (path_or_url.Substring(path_or_url.Length - 1, 1) == "\\")
         {
            path_or_url = path_or_url.Substring(0, path_or_url.Length - 1);
         }
         return share + path_or_url.Trim();
      }

      public static string[] GetDirectoryFiles(string path, string filter = null)
      {
         string[] files;
         try
         {
            files = System.IO.Directory.GetFiles(path); // get all files in directory
         }
         catch
         {
            return null;
         }
         if (filter == null)
         {
            filter = "*";
         } // default to all files filter
         if (filter == "*")
         {
            return files;
         }

         CArgs args = new CArgs(buffer: filter, separator: ";");

         int numoffiles = 0;

         for (int i = 0; i < files.Length; i++)
         {
            string filename = GetFileName(files[i]);

            bool excluded = true;

            // scan for '+' or '-' filters
            args.EnumSetIndex(0);
            string filterstr = args.Get<string>();

            while (filterstr != null)
            {
               filterstr = filterstr.ToLower(); // lowercase only
               if (filterstr.Length > 0)
               {
                  string prefix = filterstr.Substring(0, 1);
                  if (prefix == "-")
                  {
                     filterstr = filterstr.Substring(1);
                     if (filename.ToLower().IndexOf(filterstr) < 0)
                     {
                        continue;
                     }
                     break;   /* filterstr containg '-', and filename contains filterstr; exlude always */
                  }
                  else
                  {
                     if (prefix == "+")
                     {  // remove '+'
                        filterstr = filterstr.Substring(1);
                     }
                     if (filterstr == "*" || filename.ToLower().IndexOf(filterstr) >= 0)
                     {
                        excluded = false;
                        break;
                     }
                     /* else not matching */
                  }
               }
               filterstr = args.Get<string>();
            }
            if (!excluded)
            {
               files[numoffiles] = files[i];
               numoffiles++;
            }
         }
         if (numoffiles == 0)
         {
            return null;
         }

         string[] array = new string[numoffiles];

         for (int i = 0; i < numoffiles; i++)
         {
            array[i] = files[i];
         }

         return array;
      }

     
      #endregion

      //==================================================
      #region Shell and processes
      //==================================================
      public static int Shell(string app, string commandline, bool wait)
      {
         ProcessStartInfo proc = new ProcessStartInfo();

         proc.Arguments = commandline;
         proc.FileName = app;
         proc.WindowStyle = ProcessWindowStyle.Hidden;
         proc.CreateNoWindow = true;

         try
         {
            using (Process p = Process.Start(proc))
            {
               Application.DoEvents();

               if (!wait)
               {
                  return 0;
               }
               p.WaitForExit();
               return p.ExitCode;
            }
         }
         catch
         {
            // error - do nothing
         }
         return -1;
      }

      #endregion

      //==================================================
      #region .Net helper functions
      //==================================================

      public static bool SetClipboardText(string text, int waitmsec = 2000)
      {
         Stopwatch timeout = new Stopwatch();
         timeout.Start();

         while (true)
         {
            try
            {
               System.Windows.Forms.Clipboard.Clear();
            }
            catch
            {

            }
            if (IsEmpty(Clipboard.GetText(TextDataFormat.Text)))
            {
               break;
            }
            if (timeout.ElapsedMilliseconds > waitmsec)
            {
               return false;   // cannot clear clipboard
            }
            System.Threading.Thread.Sleep(10);
         }
         timeout.Restart();

         while (true)
         {
            try
            {
               System.Windows.Forms.Clipboard.SetText(text);
            }
            catch { }
            try
            {
               if (Clipboard.GetText(TextDataFormat.Text) == text)
               {
                  break;
               }
            }
            catch
            {
            }

            if (timeout.ElapsedMilliseconds > waitmsec)
            {
               return false;        // error, cannot copy text to clipboard
            }
            System.Threading.Thread.Sleep(10);
         }
         return true;
      }

      #endregion

      //==================================================
      #region Path / fileaname helper functions
           
      public static string GetExePathByDataPath(string exefilename, string datapath)
      {
         // terminal path structure structure <data folder>/<exefilename>/<user>/<guid>/<account2>/<server>/<profiles>/<profile name>
         datapath = SafePath(datapath);

         LORDELIX.NamedArgs.CArgs substrs = new CArgs(datapath, "\\");

         string substr = substrs.Get<string>();
         while(substr != null)
         {
            // check if substr is a valid Hex string containing and is part of an existing path
            string path = Data_Hex_Asc(substr);
            if(path != null)
            {
               path = SafePath(path);
               if(File.Exists(SafePath(path, exefilename)))
               {
                  // path exists contains exefile
                  return path;
               }
            }
            substr = substrs.Get<string>();
         }

         return null;
      }

      public static string Data_Hex_Asc(string str_in) // conversion function Bynary to Hex to String
      {
         string str_out = "";

         try
         {
            while (str_in.Length > 0)
            {
               uint ui = Convert.ToUInt32(str_in.Substring(0, 2), 16);
               str_out += Convert.ToChar(ui);
               str_in = str_in.Substring(2, str_in.Length - 2);
            }
            return str_out;
         }
         catch
         {
            return null;
         }
      }

      public static string GetDataPathIdByExePath(string exepath)
      {
         return GetMD5(GetDirectoryName(exepath).ToUpper());
      }

      public static string GetMD5(string input)
      {
         System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
         byte[] inputBytes = System.Text.Encoding.Unicode.GetBytes(input);
         byte[] hash = md5.ComputeHash(inputBytes);

         System.Text.StringBuilder sb = new System.Text.StringBuilder();
         for (int i = 0; i < hash.Length; i++)
         {
            sb.Append(hash[i].ToString("X2"));
         }
         return sb.ToString();
      }
      #endregion

      #region Application helpers
      public static bool IsApplicationRunning()
      {
         int myPid = Process.GetCurrentProcess().Id;

         Process[] others = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);

         if (others != null)
         {
            for (int i = 0; i < others.Length; i++)
            {
               if (myPid != others[i].Id)
               {
                  // Another instance found
                  return true;
               }
            }
         }
         return false;
      }
      #endregion

      #region Bitmap helpers
      /*
       *  modify image for use in images list 
       */
      public static Bitmap CreateRoundedImageWithOutline(string imagePath, Color outlineColor, int newsize = 0, int margin = 4, float outlineWidth = 3.0f)
      {
        if(!File.Exists(imagePath))
         {
            return null;
         }

         Image originalImage = Image.FromFile(imagePath);
         
         int diameter = Math.Min(originalImage.Width, originalImage.Height);

         if(newsize > 0)
         {
            diameter = newsize; // scale to smaller bitmap
         }

         Bitmap roundedBitmap = new Bitmap(diameter, diameter);
         using (Graphics g = Graphics.FromImage(roundedBitmap))
         {
            // Set high-quality rendering
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Create circular clipping path
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
            {
               diameter -= margin * 2;
               path.AddEllipse(margin, margin, diameter, diameter);
               g.SetClip(path);

               // Draw the image with the clipping mask
               g.DrawImage(originalImage, margin, margin, diameter, diameter);
            }

            // Draw the outline (outside the circular clip)
            using (Pen outlinePen = new Pen(outlineColor, outlineWidth))
            {
               g.DrawEllipse(outlinePen, margin + outlineWidth / 2, margin + outlineWidth/2, diameter - outlineWidth, diameter - outlineWidth);
            }
            g.Dispose();
         }
         originalImage.Dispose();

        return roundedBitmap;
      }




      /*
      Bitmap functions
      */
      /*
       *  Create transparent bitmap with a white round outline and the supplied text centered in the bitmap. 
       *  This is used for timeframes. The text is the current timeframe, ex M5.
       */
      public static Bitmap CreateRoundedBitmap(string text, string fontname = "Arial", int radius = 200, int margin = 4, int outlinewidth = 3)
      {
         var bmp = new Bitmap(radius, radius);
         bmp.MakeTransparent();

         using (Graphics g = Graphics.FromImage(bmp))
         {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            float borderThickness = outlinewidth;
            using (Pen borderPen = new Pen(Color.White, borderThickness))
            {
               g.DrawEllipse(borderPen, margin + borderThickness / 2, margin + borderThickness / 2, bmp.Width - borderThickness - 1 - margin * 2, bmp.Height - borderThickness - 1 - margin * 2);
            }

            // Define font and color
            using (System.Drawing.Font font = new System.Drawing.Font(familyName: fontname, emSize: radius / 3, style: FontStyle.Bold, GraphicsUnit.Pixel))
            {
               using (System.Drawing.Brush textBrush = new SolidBrush(Color.Black))
               {
                  // measure text size
                  SizeF textSize = g.MeasureString(text, font);

                  // Calculate center position
                  float x = (bmp.Width - textSize.Width) / 2;
                  float y = (bmp.Height - textSize.Height) / 2;

                  // Draw text
                  g.DrawString(text, font, textBrush, x, y);
               }
            }
            g.Dispose();
         }
         return bmp;
      }
      #endregion
   }

   //==================================================
   // SUPPORT CLASS FOR FILE PATH HANDLING
   //==================================================
   public class CFileName
   {
      private string m_displayname;
      private string m_filename;
      public string Path { get { return Commons.GetFileName(m_filename, Commons.FileName.Path); } }
      public string Suffix { get { return Commons.GetFileName(m_filename, Commons.FileName.Suffix); } }
      public string Basename { get { return Commons.GetFileName(m_filename, Commons.FileName.Basename); } }
      public string DisplayName { get { return m_displayname; } }
      public string Tag { get; set; }  // free to use - not used by default

      public string Name
      {
         get { return m_filename; }
         set
         {
            m_filename = Commons.SafePath(value);
            if (m_filename == null)
            {
               m_displayname = null;
               return;
            }

            m_displayname = Commons.GetFileName(m_filename, Commons.FileName.Name);

            // set displayname[0] to ' ' if m_filename start with ' '
            // this is good for display in dialog boxes as it prevents ' ' from being truncated
            for (int i = 0; i < value.Length; i++)
            {
               if ((value.Substring(i, 1) == " "))
               {
                  m_displayname = " " + m_displayname;
               }
               else
               {
                  break;
               }
            }
         }
      }
      public CFileName(string filename)
      {
         Name = filename;
      }
      public override string ToString()
      {
         return m_displayname;
      }
   }

   //==================================================
   // STRING ARRAY
   //==================================================
   public class CArrayString
   {
      public enum CompareMethods { Exact, IgnoreCase, LeftMatch, AnyMatch, LeftMatchIgnoreCase, AnyMatchIgnoreCase };
      public string[] Array;
      protected int m_total;
      protected int m_max;
      protected int m_shift;
      protected int m_reserve = 8;
      protected bool m_validsorted;
      public int Length { get { return m_total; } }
      public int Size { get { return m_total; } }
      public int Reserve { get { return m_reserve; } set { m_reserve = value; } }

      public int Shift
      {
         get { return m_shift; }
         set { m_shift = value; }
      }
      public bool IsSorted { get { return m_validsorted; } }
      public bool UniqueItems { get; set; }          // if true, Add() avoids duplicated of same item
      public bool CompareExcact { get; set; }        // TRUE if item compare must be exact
      public CompareMethods CompareMethod { get; set; }        // method used when comparing items

      public string this[int i] { get { return Get(i); } set { Set(i, value); } }

      public CArrayString(int reserve = 7)
      {
         m_reserve = (reserve > 0) ? reserve : 7;
         m_total = 0;
         m_max = 0;
         Array = null;
         CompareMethod = CompareMethods.Exact;
      }

      public void Init(int items)
      {
         Resize(-1);
         Resize(items); /* allocate new array */
      }
      public void Clear()
      {
         Resize(-1);
         m_validsorted = false;
      }

      public virtual string Get(int index)
      {  // get element set index
         index += m_shift;
         if (index < 0 || index >= m_total)
         {
            return null;
         }
         return Array[index];
      }

      public virtual string Extract(int index)
      {  // get element set index
         var ret = Get(index);    // get element
         if (ret != null)
         {
            Set(index, null);     // set it to null on exit
         }
         return ret;                        // return element value
      }


      public virtual int Set(string value)
      {  // set first element with value if found, if not found add element on exit.
         int i = IndexOf(value);
         if (i == -1)
         {
            return Add(value);
         }
         else
         {
            return i;
         }
      }

      public virtual bool Set(int index, string value)
      {  // set element
         if (index < 0)
         {  // no index, add element and return TRUE if ok
            return (Add(value) >= 0);
         }
         // index given, set value at dedicated index
         index += m_shift;
         if (index >= m_total)
         {  // resize array if it is necessary
            if (!Resize(index + 1))
            {  // resize failed, quit trying to set element value
               return false;
            }
            index = m_total - 1;    // index = last element - which is where we want to set it.
         }
         Array[index] = value;         // finally, set element value
         m_validsorted = false;        // m_array no longer sorted
         return true;                  // return TRUE if succesful
      }

      public int Add(string value)
      {  // expand array by one element, and return TRUE if ok
         if (UniqueItems)
         {  // return existing element index if item element exists already
            int i = IndexOf(value);
            if (i >= 0)
            {
               return i;   // element already exist, return
            }
         }
         if (m_total == m_max)
         {
            if (!Resize(m_total + 1))
            {
               return -1;
            }
         }
         else
         {
            m_total++;
         }
         Array[m_total - 1] = value;
         m_validsorted = false;        // m_array no longer sorted
         return (m_total - 1); // return new element
      }

      public bool Resize(int elements)
      {  // re-dimensions array - and copy existing items
         if (elements < 0)
         {  // free 'Array' and disable it
            Array = null;
            m_max = 0;
            m_total = 0;
            return true;
         }
         else if (m_total == 0)
         {  // no existing array - just create with empty items
            m_max = elements + m_reserve;
            m_total = elements;
            Array = new string[m_max];
            return true;
         }
         // create new array of sufficient size and copy present elements
         int copyelements = (elements < m_total) ? elements : m_total;
         string[] temp = new string[copyelements];
         for (int i = 0; i < copyelements; i++)
         {
            temp[i] = Array[i];
         }
         m_max = elements + m_reserve;
         Array = new string[m_max];
         for (int i = 0; i < copyelements; i++)
         {
            Array[i] = temp[i];
         }
         m_total = elements;
         return true;
      }

      public bool IsDefined(string value)
      {  // return TRUE if value is stored in array
         return IndexOf(value) >= 0;
      }

      public int IndexWithin(string value, bool exact = true, int start = 0, int matchposition = -1)
      {  // return index of element containing value, -1 if not found
         if (value == null)
         {  // find null value element, return -1 if not found
            for (int i = start + m_shift; i < m_total; i++)
            {
               if (Array[i] == null)
               {
                  return i - m_shift;
               }
            }
            // element not found
            return -1;
         }
         if (exact || value == null)
         {  // only find exact items in m_array ( upper and lower case letters are unique)
            for (int i = start + m_shift; i < m_total; i++)
            {
               int j = value.IndexOf(Array[i]);
               if (j >= 0)
               {
                  if ((matchposition == -1 && j >= 0) || (j == matchposition))
                  {
                     return i - m_shift;
                  }
               }
            }
            return -1;
         }
         /*
          *  convert value to lowercase - and check that Array element is also lowercase
          *  - i.e. not case sensitive
          */
         value = value.ToLower().Trim();   /* lowerecase */
         for (int i = start + m_shift; i < m_total; i++)
         {
            int j = value.IndexOf(Array[i].ToLower().Trim()); /* turn Array[i] into lowercase */
            if (j >= 0)
            {
               if ((matchposition == -1 && j >= 0) || (j == matchposition))
               {
                  return i - m_shift;
               }
            }
         }
         return -1;
      }

      public bool Delete(string value)
      {
         return Delete(IndexOf(value));
      }

      public bool Delete(int index)
      {
         index += m_shift;
         if (index < 0 || index >= m_total)
         {
            return false;
         }

         for (int i = index; i < m_total - 1; i++)
         {
            Array[i] = Array[i + 1];
         }

         m_total--;
         Array[m_total] = null;   // set 'deleted' element to null
         return true;
      }

      public bool Insert(string value, int index = 0)
      {  // insert new element at index
         if (index < 0 || index > m_total)
         {
            return false;
         }

         for (int i = Length; i > index; i--)
         {
            Set(i, Get(i - 1));
         }
         return Set(index, value);
      }

      public bool Pack(bool removeemptylines = false)
      {
         int n = -1;

         for (int i = 0; i < m_total; i++)
         {
            if (Array[i] != null)
            {
               if (!removeemptylines || Array[i].Trim() != "")
               {
                  n++;
                  Array[n] = Array[i];
               }
            }
         }

         if (n == m_total - 1)
         {
            return false;
         }
         return Resize(n + 1);
      }


      public int CopyFrom(in string[] array, bool removenullentries = false, bool trim = false)
      {
         for (int i = array.Length, j = 0; j < i; j++)
         {
            if (!removenullentries || array[j] != null)
            {
               if (trim && array[j] != null)
               {
                  Add(array[j].Trim());
               }
               else
               {
                  Add(array[j]);
               }
            }
         }
         m_validsorted = false;        // m_array no longer sorted
         return m_total;
      }

      public int CopyFrom(in CArrayString source, bool removenullentries = false)
      {
         for (int i = source.Length, j = 0; j < i; j++)
         {
            string value = source.Get(j);

            if (!removenullentries || value != null)
            {
               Add(value);
            }
         }
         m_validsorted = false;        // m_array no longer sorted
         return m_total;
      }

      public int CopyFrom(in LORDELIX.NamedArgs.CArgs list, bool removeemptystrings = false)
      {
         for (string value = list.GetNext(); value != null; value = list.GetNext())
         {
            if (!removeemptystrings || value != "")
            {
               Add(value);
            }
         }
         m_validsorted = false;        // m_array no longer sorted
         return m_total;
      }

      public int CopyFrom(in string arglist, string separator = ";")
      {
         LORDELIX.NamedArgs.CArgs args = new LORDELIX.NamedArgs.CArgs(arglist, separator);
         return CopyFrom(in args);
      }

      public string ToString()
      {  // format array to ';' separated string
         return ToString(";");
      }

      public string ToString(string separator, int fromindex = -1, int toindex = -1, bool extract = false)
      {	


         string ret = null;

         // set index range
         if (fromindex < 0)
         {
            fromindex = 0;
         }
         if (toindex < 0)
         {
            toindex = Length - 1;
         }
         else if (toindex >= Length)
         {
            toindex = Length - 1;
         }

         for (int i = m_shift + fromindex; i <= toindex; i++)
         {
            if (i == m_shift + fromindex)
            {
               ret = Array[i];
            }
            else
            {
               ret = ret + separator + Array[i];
            }
            if(extract)
            {
               Array[i] = null;  // extracted, set to null
            }
         }
         return ret;
      }

      public void Sort()
      {  // bubbel sort
         for (int i = m_shift; i < m_total; i++)
         {
            for (int j = i + 1; j < m_total; j++)
            {
               if (Array[j].CompareTo(Array[i]) < 0)
               {
                  Swap(j, i);
               }
            }
         }
         m_validsorted = true;
      }

      protected virtual void Swap(int indexFrom, int indexTo)
      {
         string temp = Array[indexFrom];
         Array[indexFrom] = Array[indexTo];
         Array[indexTo] = temp;
      }

      public int IndexOfAny(string list, string separator = ";")
      {
         var args = new CArgs(list, separator);
         return IndexOfAny(args);
      }

      public int IndexOfAny(CArgs args)
      {
         args.EnumSetIndex(0);

         for (string value = args.GetNext(); value != null; value = args.GetNext())
         {
            int index = IndexOf(value);
            if (index >= 0)
            {
               return index;
            }
         }
         return -1;
      }

      public int IndexOf(string value)
      {
         if (CompareMethod != CompareMethods.Exact && value != null)
         {
            switch(CompareMethod)
            {
               case CompareMethods.IgnoreCase:
               case CompareMethods.LeftMatchIgnoreCase:
               case CompareMethods.AnyMatchIgnoreCase:
               {
                  value = value.ToLower();
                  break;
               };
            }

            if ( CompareMethod == CompareMethods.LeftMatch
                 ||
                 CompareMethod == CompareMethods.LeftMatchIgnoreCase
               )
            {
               value = value.Trim();   // remove lead and end spaces
            }
         }

         if (m_validsorted)
         {
            // binary search
            int left = m_shift;
            int right = m_total;
            int nextindex = (left + right) / 2;
            int previousindex = -1;

            while (true)
            {
               if (nextindex == m_total || nextindex == previousindex)
               {
                  return -1; /* not found */
               }

               /*
                *  use custom compare function allow the subclasses to avoid compare exacts
                */
               if (Compare(ref Array[nextindex], ref value) == 0)
               {
                  return nextindex - m_shift;
               }

               if (Array[nextindex].CompareTo(value) > 0)
               {  // search lower portion
                  right = nextindex;
               }
               else
               {  // search upper portion
                  left = nextindex;
               }
               previousindex = nextindex;
               nextindex = (left + right) / 2;
            }
         }
         else
         {  // non sorted list, linear search
            for (int i = 0; i < m_total; i++)
            {
               if (Compare(ref Array[i], ref value) == 0) /* non exact match */
               {
                  return i - m_shift;
               }
            }
         }
         return -1;
      }

      protected virtual int Compare(ref string source, ref string value)
      {	// default compare void source when null
         if (source == null)
         {
            if (value != null)
            {
               return -1;
            }
            else return 0;
         }

         switch (CompareMethod)
         {
            case CompareMethods.Exact:
               {
                  return (source.CompareTo(value));
               }
            case CompareMethods.IgnoreCase:
               {
                  return (source.ToLower().CompareTo(value));
               }
            case CompareMethods.LeftMatchIgnoreCase:
               {
                  string tempstr = source.Trim().ToLower();

                  if (tempstr.IndexOf(value) == 0)
                  {
                     return 0;
                  }
                  else
                  {
                     return (tempstr.CompareTo(value));
                  }
               }
            case CompareMethods.LeftMatch:
               {
                  string tempstr = source.Trim();

                  if (tempstr.IndexOf(value) == 0)
                  {
                     return 0;
                  }
                  else
                  {
                     return (tempstr.CompareTo(value));
                  }
               }
            case CompareMethods.AnyMatchIgnoreCase:
               {
                  string tempstr = source.ToLower();
                  if (tempstr.IndexOf(value) >= 0)
                  {
                     return 0;
                  }
                  else
                  {
                     return (tempstr.CompareTo(value));
                  }
               }
            case CompareMethods.AnyMatch:
               {
                  if (source.IndexOf(value) >= 0)
                  {
                     return 0;
                  }
                  else
                  {
                     return (-1);
                  }
               }

            default:
               {
                  return (-1);
               }
         }
      }
   }
}
