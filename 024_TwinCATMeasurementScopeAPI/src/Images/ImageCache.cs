using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TwinCAT.Measurement.Scope.API.Images
{
    /// <summary>
    /// Process-wide cache keyed by file name; every dictionary access is made under LockObject.
    /// </summary>
    public class ImageCache
    {
        private static ImageCache _Instance;
        private System.Object LockObject;
        public static ImageCache Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ImageCache();
                return _Instance;
            }
        }

        /// <summary>
        /// Keys are compared exactly and case-sensitively, so two spellings of the same path make
        /// two entries.
        /// </summary>
        Dictionary<string, System.Drawing.Image> Images;

        private ImageCache()
        {
            Images = new Dictionary<string, System.Drawing.Image>();
            LockObject = new object();
        }

        /// <summary>
        /// Check if a file name with the supplied full path exists in the image dictionary of the cache. Does not open the file to check if it exists on the file system.
        /// </summary>
        public bool Contains(string fileName)
        {
            if (String.IsNullOrWhiteSpace(fileName))
                return false;
            lock (LockObject)
            {
                return this.Images?.ContainsKey(fileName) ?? false;
            }
        }
        /// <summary>
        /// Returns the image at the full path specified, or null if it doesn't exist.
        /// Tries to load the file if it's not already in the cache and returns the image.
        /// </summary>
        public System.Drawing.Image GetImage(string fileName)
        {
            lock (LockObject)
            {
                try
                {
                    if (this.Images.ContainsKey(fileName))
                    {
                        // Callers get a clone they own and may dispose; the cached original stays
                        // alive until removed or refreshed.
                        return (System.Drawing.Image)this.Images[fileName].Clone();
                    }
                    else
                    {
                        // Keys starting with "Thumb/" are never read from disk and exist only once
                        // added through RefreshImage.
                        if(fileName.StartsWith("Thumb/"))  // project thumbnails should not exist on the file system when a project is not open
                        {
                            return null;
                        }
                        if (System.IO.File.Exists(fileName))
                        {
                            System.Drawing.Image img = System.Drawing.Image.FromFile(fileName);
                            this.Images.Add(fileName, img);
                            return ((System.Drawing.Image)img.Clone());
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ScopeLogger.Log("An error occured in ImageCache.GetImage -> " + ex.Message, Logging.Severity.Error, "Scope View");
                    return null;
                }
            }
        }
        /// <summary>
        /// Removes the image with the specified full filename from the internal dictionary. If deleteFile is true the specified file is deleted.
        /// </summary>
        public void RemoveImage(string fileName, bool deleteFile = false)
        {
            lock (LockObject)
            {
                if (this.Images.ContainsKey(fileName))
                {
                    try
                    {
                        // Disposing the cached image releases its file lock, so the delete below
                        // can succeed.
                        System.Drawing.Image img = this.Images[fileName];
                        this.Images.Remove(fileName);
                        if (img != null)
                            img.Dispose();
                    }
                    catch (Exception ex)
                    {
                        ScopeLogger.Log("An error occured in ImageCache.RemoveImage -> " + ex.Message, Logging.Severity.Error, "Scope View");
                    }
                }

                try
                {
                    // The file is deleted even when the name was not cached; failures are logged,
                    // not thrown.
                    if(deleteFile)
                    {
                        if (System.IO.File.Exists(fileName))
                            System.IO.File.Delete(fileName);
                    }
                }
                catch (Exception ex)
                {
                    ScopeLogger.Log("An error occured in ImageCache.RemoveImage. Cannot delete file -> " + ex.Message, Logging.Severity.Error, "Scope View");
                }
            }
        }
        /// <summary>
        /// Replaces the existing image in the cache with the supplied image. Disposes the old image and, if the filename is a full path, saves the new image to it.
        /// If the image does not already exist in the cache it is added.
        /// </summary>
        public void RefreshImage(string fileName, System.Drawing.Image image)
        {
            lock (LockObject)
            {
                if (this.Images.ContainsKey(fileName))
                {
                    // Disposing the old image first releases the file lock Image.FromFile holds,
                    // so the same path can be overwritten below.
                    this.Images[fileName].Dispose();
                    this.Images.Remove(fileName);
                }
                // The cache keeps the supplied instance itself, not a copy, and disposes it on a
                // later refresh or removal.
                this.Images.Add(fileName, image);
                try
                {
                    // Relative keys are kept in memory only and never written.
                    if (System.IO.Path.IsPathRooted(fileName))
                    {
                        // Encoding into memory first means the file is only opened and truncated
                        // once the PNG has been produced.
                        using (MemoryStream stream = new MemoryStream())
                        {
                            image.Save(stream, ImageFormat.Png);
                            using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                            {
                                stream.WriteTo(fileStream);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ScopeLogger.Log("An error occured in ImageCache.RefreshImage -> " + ex.Message, Logging.Severity.Error, "Scope View");
                }
            }
        }
        public string[] GetLoadedImages()
        {
            List<string> listLoadedImages = new List<string>();
            // Keys are copied under the lock, so the returned array is a snapshot that later
            // changes do not affect.
            lock(LockObject)
            {
                foreach (string key in this.Images.Keys)
                {
                    listLoadedImages.Add(key);
                }
            }
            return listLoadedImages.ToArray();
        }
    }
}
