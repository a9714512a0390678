/*
 * Renders text as a QR code bitmap through QRCoder, with quartile error correction and 20 pixels
 * per module, and shares one static generator across all instances.
 */
using System.Drawing;
using QRCoder;

namespace ZoomCtrl
{
    class QRCodeUtil
    {
        private static QRCodeGenerator qrGenerator = new QRCodeGenerator();

        public QRCodeUtil()
        {
        }

        public Bitmap generateQrCode( string text )
        {
            var data = qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);
            var code = new QRCoder.QRCode(data);
            return code.GetGraphic(20);
        }
    }
}
