/*
 * Produces a linear sequence of colors going from a start color toward a target color. The
 * constructor works out a float increment for each RGB channel. StartBlending resets the running
 * channel values to the start color. Each NextColor call returns the current color and then
 * advances it by one increment.
 */
using System;
using System.Drawing;

namespace DravoTec.NetIEClient
{
	/// <summary>
	/// Blends two colors. 
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
    public class ColorBlender
    {
        // step calculation
        private int alpha;
        private float stepRed;
        private float stepGreen;
        private float stepBlue;
        // start r,g,b's
        private float startRed;
        private float startGreen;
        private float startBlue;
        // current r,g,b's
        private float currentRed;
        private float currentGreen;
        private float currentBlue;

        /// <summary>
        /// Initializes a new instance of the ColorBlender class.
        /// </summary>
        /// <param name="fromColor">Start color.</param>
        /// <param name="toColor">Target color.</param>
        /// <param name="steps">Transition steps.</param>
        public ColorBlender(Color fromColor, Color toColor, int steps)
        {
            if (steps <= 0)
            {
                throw new ArgumentException(Chart.GetResourceString("ErrSteps"));
            }

            // Alpha comes only from the start color and stays fixed for every blended color.
            this.alpha = fromColor.A;
            // Steps is reduced by one so that the last of steps NextColor calls lands on the
            // target color; for example, red going from 0 to 255 in 3 steps gives an increment of
            // 127.5, which yields 0, 127 and 255.
            steps--;

            // cache values for performance
            int r0 = fromColor.R; 
            int g0 = fromColor.G;
            int b0 = fromColor.B; 
            int r1 = toColor.R;
            int g1 = toColor.G;
            int b1 = toColor.B;

            // calculate color steps
            this.stepRed = ((float) (r1-r0)) / ((float) steps);
            this.stepGreen = ((float) (g1-g0)) / ((float) steps);
            this.stepBlue = ((float) (b1-b0)) / ((float) steps);           
            this.startRed = r0;
            this.startGreen = g0;
            this.startBlue = b0;
            StartBlending();
        }

        public void StartBlending() 
        {
            this.currentRed = startRed;
            this.currentGreen = startGreen;
            this.currentBlue = startBlue;
        }

        public Color NextColor() 
        {
            // Fractional channel values are truncated toward zero, and the color is captured
            // before this call's increment is added.
            Color res = Color.FromArgb(this.alpha, (int) (currentRed), (int) (currentGreen), (int) (currentBlue));

            currentRed += stepRed;
            currentGreen += stepGreen;
            currentBlue += stepBlue;
        
            return res;
        }
    }
}
