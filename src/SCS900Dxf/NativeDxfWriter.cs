/*
 * Builds the whole DXF text in memory from a NativeDxfFile, then writes it in one go,
 * gzip-compressed when asked. WriteToFile emits a HEADER section with the version and $INSUNITS,
 * then a TABLES section holding a layer table built from Layers, then an ENTITIES section that
 * copies each entity's stored codes, and ends with EOF. Section frames each part, and Code formats
 * every group code and value pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SCS900DxfUnmanaged
{
    /// <summary>
    /// Writes a drawing to a DXF text file: its header, layer table and entities.
    /// </summary>
    public sealed class NativeDxfWriter : IDisposable
    {
        private readonly NativeDxfFile file;
        private readonly string path;
        private readonly bool compress;

        /// <param name="compress">True to write the file gzip-compressed.</param>
        /// <param name="excludeBreaks">True to leave break lines out; this library writes none.</param>
        public NativeDxfWriter(NativeDxfFile file, string path, bool compress, bool excludeBreaks)
        {
            this.file = file;
            this.path = path;
            this.compress = compress;
        }

        public void WriteToFile()
        {
            StringBuilder dxf = new StringBuilder();
            Section(dxf, "HEADER", () =>
            {
                Code(dxf, 9, "$ACADVER");
                Code(dxf, 1, "AC1009");
                Code(dxf, 9, "$INSUNITS");
                Code(dxf, 70, file.InsertionUnits.ToString());
            });
            Section(dxf, "TABLES", () =>
            {
                Code(dxf, 0, "TABLE");
                Code(dxf, 2, "LAYER");
                // Group 70 of the table gives how many LAYER entries follow, so it is taken from
                // the same dictionary the loop walks.
                Code(dxf, 70, file.Layers.Count.ToString());
                foreach (KeyValuePair<string, int> layer in file.Layers)
                {
                    Code(dxf, 0, "LAYER");
                    Code(dxf, 2, layer.Key);
                    Code(dxf, 70, "0");
                    Code(dxf, 62, layer.Value.ToString());
                }
                Code(dxf, 0, "ENDTAB");
            });
            Section(dxf, "ENTITIES", () =>
            {
                foreach (KeyValuePair<int, string>[] entity in file.Entities)
                {
                    foreach (KeyValuePair<int, string> code in entity)
                    {
                        // Entity pairs are written in their stored order and with their values as
                        // stored, already formatted by whoever added them.
                        Code(dxf, code.Key, code.Value);
                    }
                }
            });
            Code(dxf, 0, "EOF");

            // ASCII encoding turns any non-ASCII character, for example in a layer name, into '?'.
            byte[] bytes = Encoding.ASCII.GetBytes(dxf.ToString());
            using (Stream stream = File.Create(path))
            using (Stream target = compress ? new GZipStream(stream, CompressionMode.Compress) : stream)
            {
                target.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
        }

        private static void Section(StringBuilder dxf, string name, Action body)
        {
            Code(dxf, 0, "SECTION");
            Code(dxf, 2, name);
            body();
            Code(dxf, 0, "ENDSEC");
        }

        private static void Code(StringBuilder dxf, int code, string value)
        {
            // Each pair becomes two CRLF-ended lines: Code(dxf, 70, "0") appends "70\r\n0\r\n".
            dxf.Append(code).Append("\r\n").Append(value).Append("\r\n");
        }
    }
}
