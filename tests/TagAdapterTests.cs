using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using AlnoZa.TagAdapter;
using AlnoZa.Utils;
using Xunit;

namespace Tests
{
    public class TagAdapterTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>Four silent MPEG-1 layer III frames (128 kbit/s, 44.1 kHz), no tags.</summary>
        string Mp3(string name) => Media(name, Enumerable.Range(0, 4).SelectMany(i => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])));

        /// <summary>A FLAC stream header (44.1 kHz, stereo, 16 bits) and no tags.</summary>
        string Flac(string name) => Media(name, new byte[] { 0x66, 0x4C, 0x61, 0x43, 0x80, 0, 0, 0x22, 0x10, 0, 0x10, 0, 0, 0, 0, 0, 0, 0, 0x0A, 0xC4, 0x42, 0xF0 }.Concat(new byte[20]));

        string Media(string name, IEnumerable<byte> bytes)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes.ToArray());
            return path;
        }

        ConversionInfo Tags(string year = "2011")
        {
            string png = Path.Combine(dir, "cover.png");
            using (var image = new Bitmap(2, 2)) { image.SetPixel(0, 0, Color.Red); image.Save(png, ImageFormat.Png); }
            return new ConversionInfo { Title = "Title", Artist = "Artist", Album = "Album", Year = year, Genre = "Pop",
                                        Comment = "Comment", Track = 7, AttachPicture = true, ArtworkFileName = png };
        }

        [Theory]
        [InlineData("song.mp3")]
        [InlineData("song.flac")]
        public void WrittenTagsReadBackEqual(string name)
        {
            string file = name.EndsWith(".mp3") ? Mp3(name) : Flac(name);
            var info = Tags();
            var writer = new MediaTagsWriter();
            writer.Write(file, info);
            TagsInfo read = writer.Read(file);
            byte[] artwork = File.ReadAllBytes(read.ArtworkFileName);
            File.Delete(read.ArtworkFileName);
            Assert.Equal(new object[] { "Title", "Artist", "Album", "2011", "Pop", "Comment", 7, true },
                         new object[] { read.Title, read.Artist, read.Album, read.Year, read.Genre, read.Comment, read.Track, read.AttachPicture });
            Assert.Equal(File.ReadAllBytes(info.ArtworkFileName), artwork);
        }

        [Fact]
        public void ReadLeavesArtworkAdjustmentOff()
        {
            string file = Flac("song.flac");
            var info = Tags();
            using (var wide = new Bitmap(2, 1)) { wide.Save(info.ArtworkFileName, ImageFormat.Png); }
            byte[] cover = File.ReadAllBytes(info.ArtworkFileName);
            var writer = new MediaTagsWriter();
            writer.SetOptions(false, 0);
            writer.Write(file, info);
            File.Delete(writer.Read(file).ArtworkFileName);
            writer.Write(file, info);
            Assert.Equal(cover, File.ReadAllBytes(info.ArtworkFileName));
        }

        [Fact]
        public void UntaggableFormatIsLeftUntouched()
        {
            // MPEG audio that TagLib could tag, under an extension the program does not tag.
            string file = Mp3("clip.mp2");
            byte[] before = File.ReadAllBytes(file);
            new MediaTagsWriter().Write(file, Tags());
            Assert.Equal(before, File.ReadAllBytes(file));
        }

        [Fact]
        public void ReadWithoutTagsGivesFileNameAsTitle()
        {
            Assert.Equal("untagged", new MediaTagsWriter().Read(Mp3("untagged.mp3")).Title);
        }

        [Fact]
        public void NonNumericYearOnTagsEditorPathSavesNothing()
        {
            string file = Flac("song.flac");
            byte[] before = File.ReadAllBytes(file);
            new MediaTagsWriter().Write(file, Tags("MMXI"));
            Assert.Equal(before, File.ReadAllBytes(file));
        }

        [Fact]
        public void InitLeavesInitializedFalse()
        {
            var writer = new MediaTagsWriter();
            writer.Init("any-key");
            Assert.False(writer.Initialized);
        }
    }
}
