// Stand-in for NAudio's Mp3FileReader, whose own decoder needs a Windows codec: a WaveStream of
// 16-bit PCM decoded by the managed NLayer decoder.
using System.IO;
using NLayer;

namespace NAudio.Wave
{
    public class Mp3FileReader : WaveStream
    {
        private readonly MpegFile mMpegFile;
        private readonly WaveFormat mWaveFormat;

        public Mp3FileReader(Stream inputStream)
        {
            mMpegFile = new MpegFile(inputStream);
            mWaveFormat = new WaveFormat(mMpegFile.SampleRate, 16, mMpegFile.Channels);
        }

        public override WaveFormat WaveFormat
        {
            get { return mWaveFormat; }
        }

        /// <summary>Bytes of 16-bit PCM</summary>
        public override long Length
        {
            get { return mMpegFile.Length / sizeof(float) * 2; }
        }

        public override long Position
        {
            get { return mMpegFile.Position / sizeof(float) * 2; }
            set { mMpegFile.Position = value / 2 * sizeof(float); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return mMpegFile.ReadSamplesInt16(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mMpegFile.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
