using System;
using System.Drawing;

namespace ZoomCtrl
{
    class QRCode
    {
        public QRCode()
        {
            makeQR.Type = DotNetBarcode.Types.QRcode;
            makeQR.QRSetECCRate = DotNetBarcode.QRECCRates.L;
            makeQR.QRSetVersion = DotNetBarcode.QRVersions.Auto;
            makeQR.QRQuitZone = 2;
        }

        public void DrawQRCode(string text, int width, int height, Graphics graphics)
        {
            try
            {
                // Any drawing failure is swallowed, leaving the surface unchanged.
                makeQR.WriteBar(text, 0, 0, width, height, graphics);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The encoder is static, so every QRCode instance shares it, and each constructor call
        /// reapplies the same settings to it.
        /// </summary>
        static DotNetBarcode makeQR = new DotNetBarcode();
    }
}
