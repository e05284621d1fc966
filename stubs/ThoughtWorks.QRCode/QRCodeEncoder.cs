// Stands in for the ThoughtWorks QR code encoder (ThoughtWorks.QRCode.Codec.QRCodeEncoder):
// the same settings, handed on to the QRCoder package, which does the encoding.
using System;
using System.Drawing;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }

        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; } = 4;
        /// <summary>Symbol version 1..40; 0 lets the encoder pick the smallest that fits.</summary>
        public int QRCodeVersion { get; set; } = 7;

        public Bitmap Encode(string content)
        {
            QRCodeGenerator.ECCLevel level;
            switch (QRCodeErrorCorrect)
            {
                case ERROR_CORRECTION.L: level = QRCodeGenerator.ECCLevel.L; break;
                case ERROR_CORRECTION.Q: level = QRCodeGenerator.ECCLevel.Q; break;
                case ERROR_CORRECTION.H: level = QRCodeGenerator.ECCLevel.H; break;
                default: level = QRCodeGenerator.ECCLevel.M; break;
            }
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, level, false, false, QRCodeGenerator.EciMode.Default,
                QRCodeVersion > 0 ? QRCodeVersion : -1))
            using (var code = new QRCoder.QRCode(data))
            {
                return code.GetGraphic(QRCodeScale, Color.Black, Color.White, true);
            }
        }
    }
}
