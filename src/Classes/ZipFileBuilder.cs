/*
 * Writes a zip archive into a stream the caller supplies. The constructor wraps that stream at
 * maximum compression, Add and AddDirectory append entries one after another, and Finish writes
 * the end of the archive before Close or Dispose releases the zip stream. Entries must be added
 * before Finish, since each PutNextEntry starts a new entry in the one shared ZipOutputStream.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SiteProjects.Classes
{
    public class ZipFileBuilder : IDisposable
    {
        private bool disposed = false;
        protected ZipOutputStream ZipStream
        {
            get { return zipStream; }
        }

        private ZipOutputStream zipStream = null;

        private ZipEntryFactory Factory
        {
            get { return factory; }
        }

        private ZipEntryFactory factory = null;

        /// <summary>
        /// Creates the zip file.
        /// </summary>
        /// <param name="outStream">The out stream.</param>
        public ZipFileBuilder(Stream outStream)
        {
            // Level 9 is the highest compression level, trading CPU time for smaller output.
            zipStream = new ZipOutputStream(outStream);
            zipStream.SetLevel(9);

            factory = new ZipEntryFactory(System.DateTime.Now);
        }

        /// <summary>
        /// Adds the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileStream">The file stream.</param>
        public void Add(string fileName, Stream fileStream)
        {
            // Each entry is stamped with the current time rather than the time the factory was
            // created with.
            ZipEntry zipEntry = factory.MakeFileEntry(fileName);
            zipEntry.DateTime = System.DateTime.Now;
            ZipStream.PutNextEntry(zipEntry);

            // The buffer is sized to the source length, so the source stream must report a Length;
            // the loop reads until Read returns zero, and that last pass writes zero bytes.
            byte[] buffer = new byte[fileStream.Length];
            int count;

            do
            {
                count = fileStream.Read(buffer, 0, buffer.Length);
                ZipStream.Write(buffer, 0, count);
            }
            while (count > 0);
        }

        /// <summary>
        /// Adds the directory.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        public void AddDirectory(string directoryName)
        {
            ZipEntry directoryEntry = factory.MakeDirectoryEntry(directoryName);
            ZipStream.PutNextEntry(directoryEntry);
        }

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        public void Finish()
        {
            // Checking IsFinished first lets Finish be called more than once.
            if (!ZipStream.IsFinished)
            {
                ZipStream.Finish();
            }
        }


        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Close()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Only the zip stream is released here; the disposed flag makes repeated Close
                    // or Dispose calls do nothing further.
                    if (ZipStream != null) ZipStream.Dispose();
                }

            }
            disposed = true;
        }
    }
}
