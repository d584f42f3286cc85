using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media.Imaging;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// Manages the loading and caching of icons
  /// </summary>
  public static class CIconManager
  {
    /// <summary> 
    /// Dictionary that contains the already loaded icons.
    /// </summary>
    [ThreadStatic]
    private static Dictionary<string, ImageSource> m_imageCacheDict = null;

    /// <summary>
    /// Gets the image. That may be a new created resource or a image that is already create.
    /// </summary>
    /// <remarks>
    /// Supports xaml, bmp, ico, jpg, gif, png formatted images
    /// </remarks>
    /// <param name="a_strFileName">name including the extension of the file you want to load (can contain relative path parts)</param>
    /// <param name="a_strDirectory">the directory where the file should be located</param>
    /// <returns>the loaded ImageSource</returns>
    public static ImageSource getImage(string a_strFileName,string a_strDirectory)
    {
      // A missing image throws by default.
      return getImage(a_strFileName,a_strDirectory,true);
    }

    /// <summary>
    /// Gets the image. That may be a new created resource or a image that is already create.
    /// </summary>
    /// <remarks>
    /// Supports xaml, bmp, ico, jpg, gif, png formatted images
    /// </remarks>
    /// <param name="a_strFileName">name including the extension of the file you want to load (can contain relative path parts)</param>
    /// <param name="a_strDirectory">the directory where the file should be located</param>
    /// <param name="a_bThrowsException">true when a missing image shall raise an exception</param>
    /// <returns>the loaded ImageSource</returns>
    public static ImageSource getImage(string a_strFileName, string a_strDirectory, bool a_bThrowsException)
    {
      // A null or empty name returns null without touching the cache.
      if (string.IsNullOrEmpty(a_strFileName))
      {
        return null;
      }

      // The cache is thread-static, so each thread builds its own dictionary on first use.
      if (m_imageCacheDict == null)
      {
        m_imageCacheDict = new Dictionary<string, ImageSource>();
      }

      //validat the directory
      a_strDirectory = Path.GetDirectoryName(Path.Combine(a_strDirectory, a_strFileName));
      //validat the filename
      a_strFileName = Path.GetFileName(a_strFileName);
      string strKey = Path.Combine(a_strDirectory, a_strFileName).ToLowerInvariant();

      // The cache key is the lower-cased full path, so the same name in different directories
      // gets separate entries.
      if (m_imageCacheDict.ContainsKey(strKey))
      {
        // A stored null marks an earlier failure, and it returns null again without a retry.
        if (m_imageCacheDict[strKey] == null)
        {
          return null;
        }
      }

      // A cached image is reloaded when it is owned by another dispatcher.
      if (!m_imageCacheDict.ContainsKey(strKey) || !m_imageCacheDict[strKey].CheckAccess())
      {
        //create the image
        try
        {
          ImageSource theResult = null;
          string strPath = Path.GetFileNameWithoutExtension(a_strFileName);
          strPath = Path.Combine(a_strDirectory, strPath);

          // A .xaml file with the base name takes priority over every bitmap extension.
          if (File.Exists(strPath + ".xaml"))
          {
            theResult = loadXamlImage(a_strDirectory, strPath);
          }
          else
          {
            theResult = loadBitmapImage(strPath, a_strFileName, a_bThrowsException);
          }

          // If a stale cross-thread entry exists, the new image is returned uncached, because Add
          // would throw on the existing key.
          if (m_imageCacheDict.ContainsKey(strKey))
          {
            return theResult;
          }

          // A null result cached here, with exceptions off, makes later calls for this name return
          // null.
          m_imageCacheDict.Add(strKey, theResult);
        }
        catch (Exception e)
        {
          // Failures are shown to the user once, then cached as null so later calls stay silent.
          CHandledExceptionDlg.show(e);
          m_imageCacheDict.Add(strKey, null);
          return null;
        }
      }

      return m_imageCacheDict[strKey];
    }

    /// <summary>
    /// loads the image defined by the xaml file
    /// </summary>
    /// <param name="a_strDirectory">the directory where the file is located</param>
    /// <param name="a_strPath">path to the image file</param>
    /// <returns>the imagesource if found, else null</returns>
    private static ImageSource loadXamlImage(string a_strDirectory, string a_strPath)
    {
      // The first ImageSource in the resource dictionary is used.
      ImageSource img = null;

      // open the xaml file
      using (StreamReader sr = new StreamReader(a_strPath + ".xaml"))
      {
        // read all content
        string strContent = sr.ReadToEnd();

        // replace the needed code for image handling
        strContent = strContent.Replace("DrawingBrush", "DrawingImage").Replace("Stretch=\"Uniform\"", "");

        // eleminiate a problem with additional \ at the path
        if (!a_strDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          // A trailing separator is added so that relative ImageSource paths join onto the
          // directory correctly.
          a_strDirectory += Path.DirectorySeparatorChar.ToString();
        }

        //parse as xaml file
        object resourceObject = XamlReader.Parse(strContent.Replace("ImageSource=\"", "ImageSource=\"" + a_strDirectory));

        //by our definition it's a resource file. look for the image with is an imagesource
        if (resourceObject is ResourceDictionary)
        {
          // Enumeration order in the dictionary decides which image wins if several are present.
          foreach (object obj in (resourceObject as ResourceDictionary).Values)
          {
            img = obj as ImageSource;
            if (img != null)
            {
              break;
            }
          }
        }
      }

      // when no image was found throw exception to hide the existance of a xaml file to the outside world
      if (img == null)
      {
        // A missing image is reported as a format error.
        throw new FileFormatException("Invalid xaml file content for an image.");
      }

      return img;
    }

    /// <summary>
    /// loads a bitmap image
    /// </summary>
    /// <param name="a_strPath">path to the file without extension</param>
    /// <param name="a_strFileName">file name</param>
    /// <param name="a_bThrowsException">true when a missing image shall raise an exception</param>
    /// <returns>the loaded image</returns>
    private static ImageSource loadBitmapImage(string a_strPath, string a_strFileName, bool a_bThrowsException)
    {
      ImageSource img = null;

      // The extensions are tried in order, so _32.ico wins over .ico, and the first match wins.
      foreach (string strExt in new string[] { "_32.ico", ".ico", ".png", ".jpg", ".bmp", ".gif" })
      {
        if (File.Exists(a_strPath + strExt))
        {
          // create a stream to load the image from
          FileStream imageStreamSource = File.OpenRead(a_strPath + strExt);

          // create the new image
          BitmapImage bitmapSource = new BitmapImage();
          bitmapSource.BeginInit();

          bitmapSource.StreamSource = imageStreamSource;
          bitmapSource.EndInit();

          // The stream is not closed here, so the file stays open.
          img = bitmapSource;

          // in case of the image can be loaded successfully break the for loop
          break;
        }
      }

      // check if we got the file
      if (img == null && a_bThrowsException)
      {
        // With exceptions off, a missing file returns null.
        throw new FileNotFoundException(a_strFileName);
      }

      return img;
    }
  }
}
