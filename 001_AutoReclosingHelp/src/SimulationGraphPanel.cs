/*
 * Draws a left-to-right timeline of CB close and open states for a reclosing sequence. The inputs
 * are per-CBB shot numbers, the init and block check box grids, and which init buttons are
 * pressed. On its first call, simulate sizes the font and fixes the line and text heights, then it
 * invalidates. OnPaint repaints through createGraph, which draws the start labels once, one
 * segment per drawn shot, and a final trip. Every drawing helper advances the shared
 * currentDrawXCoord cursor, and createGraph resets it with the start flag so each paint begins at
 * the left edge.
 */
using System.Windows.Forms;
using System.Drawing;
namespace AutoReclosingHelp
{
    public class SimulationGraphPanel : Panel
    {
        System.Resources.ResourceManager resourceManager;
        /// <summary>
        /// True until drawGraphStart has drawn the labels and the first close segment of the
        /// current pass; createGraph sets it back to true when the pass ends.
        /// </summary>
        private bool start;
        //Потребителски данни
        private int[] shotNumberCBB;
        /// <summary>
        /// Both grids are indexed [CBB][init], 7 by 6; for any pressed init, a block check box
        /// overrides an init check box.
        /// </summary>
        private bool[][] initSettingsCheckBoxValues;
        private bool[][] blockSettingsCheckBoxValues;
        /// <summary>
        /// When true, a tripping CBB draws its shot even if its shot number differs from the
        /// running cycle count.
        /// </summary>
        private bool shotJump;
        /// <summary>
        /// One flag per init, 6 entries. Only pressed inits are checked against the grids, and any
        /// pressed init adds the final trip.
        /// </summary>
        private bool[] simulationInitButtonStates;
        //Външен вид
        Font drawFont;
        SolidBrush cbOpenDrawBrush;
        SolidBrush cbCloseDrawBrush;
        SolidBrush textDrawBrush;
        Pen linePen;
        Color verticalLineColor;
        int horizontalLineThickness;
        int verticalLineThickness;
        /// <summary>
        /// Width of one shot column, set by the widest of the shot, CBB and final trip texts at the
        /// chosen font size; a shot uses this width plus half again for its close segment.
        /// </summary>
        int shotLineWidth;
        //Размери
        bool inited;
        Graphics graphics;
        int currentDrawXCoord;
        /// <summary>
        /// The open line sits two text heights below the close line, and each text y is one text
        /// height above its line.
        /// </summary>
        int upperLineYCoord;
        int lowerLineYCoord;
        int upperTextYCoord;
        int lowerTextYCoord;

        //Текстове
        string CBCloseString;
        string CBOpenString;
        string shotString;
        string CBBString;
        string finalTripString;
        SizeF stringSize;
        public SimulationGraphPanel(System.Resources.ResourceManager resourceManager, int[] shotNumberCBB, bool[][] initSettingsCheckBoxValues, bool[][] blockSettingsCheckBoxValues, bool shotJump, bool[] simulationInitButtonStates)
        {
            this.resourceManager = resourceManager;
            this.DoubleBuffered = true;
            this.BackColor = Color.White;
            this.shotNumberCBB = shotNumberCBB;
            this.initSettingsCheckBoxValues = initSettingsCheckBoxValues;
            this.blockSettingsCheckBoxValues = blockSettingsCheckBoxValues;
            this.shotJump = shotJump;
            this.simulationInitButtonStates = simulationInitButtonStates;
            start = true;
            inited = false;
            CBCloseString = resourceManager.GetString("simulationCBCloseString") ;
            CBOpenString = resourceManager.GetString("simulationCBOpenString") ;
            shotString = resourceManager.GetString("simulationShotString") ;
            CBBString = resourceManager.GetString("simulationCBBString") ;
            finalTripString = resourceManager.GetString("simulationFinalTripString");
            cbOpenDrawBrush = new SolidBrush(Color.Green);
            cbCloseDrawBrush = new SolidBrush(Color.Red);
            textDrawBrush = new SolidBrush(Color.Black);
            verticalLineColor = Color.Black;
            graphics = this.CreateGraphics();
            currentDrawXCoord = 0;
            horizontalLineThickness = 3;
            verticalLineThickness = 2;
        }

        /// <summary>
        /// Replaces all inputs on every call, but the font size and coordinates are computed only
        /// on the first call, so they follow the panel size at that moment.
        /// </summary>
        public void simulate(int[] shotNumberCBB, bool[][] initSettingsCheckBoxValues, bool[][] blockSettingsCheckBoxValues, bool shotJump, bool[] simulationInitButtonStates)
        {
            this.shotNumberCBB = shotNumberCBB;
            this.initSettingsCheckBoxValues = initSettingsCheckBoxValues;
            this.blockSettingsCheckBoxValues = blockSettingsCheckBoxValues;
            this.shotJump = shotJump;
            this.simulationInitButtonStates = simulationInitButtonStates;
            if (!inited) //без това всеки път, когато се зарежда страницата, тя е празна
            {
                graphics = this.CreateGraphics(); // OnPaint replaces it with the paint event's graphics, which is gone afterwards.
                int fontSize = 26;
                string startText = CBCloseString;
                // Adding 0 appends the digit 0, which gives a sample one-digit label to measure.
                string shotLineText = shotString + 0;
                SizeF startTextSize = graphics.MeasureString(CBCloseString, new Font("Arial", fontSize));
                SizeF shotLineTextSize = graphics.MeasureString(shotString + 0, new Font("Arial", fontSize));
                SizeF openSize = graphics.MeasureString(CBOpenString, new Font("Arial", fontSize));
                // Both CB labels are drawn at the same x, so the start column must fit the wider
                // one.
                if (openSize.Width > startTextSize.Width)
                {
                    startText = CBOpenString;
                    startTextSize = graphics.MeasureString(CBOpenString, new Font("Arial", fontSize));
                }
                SizeF CBBSize = graphics.MeasureString(CBBString + 0, new Font("Arial", fontSize));
                // The widest of the shot, CBB and final trip texts decides the column, since all
                // three are centred over the same column.
                if (CBBSize.Width > shotLineTextSize.Width)
                {
                    shotLineText = CBBString + 0;
                    shotLineTextSize = graphics.MeasureString(CBBString + 0, new Font("Arial", fontSize));
                }
                SizeF finalTripSize = graphics.MeasureString(finalTripString, new Font("Arial", fontSize));
                if (finalTripSize.Width > shotLineTextSize.Width)
                {
                    shotLineText = finalTripString;
                    shotLineTextSize = graphics.MeasureString(finalTripString, new Font("Arial", fontSize));
                }
                // Shrinks the font until eight columns, each the text width plus 10, fit beside
                // the start labels. Example: Width 800 and a start text of 100 give 700 / 8 =
                // 87.5, so the shot text must be at most 77.5 wide; the loop stops at size 1 in
                // any case.
                while (fontSize > 1 && shotLineTextSize.Width + 10 > (this.Width - startTextSize.Width) / 8)
                {
                    fontSize--;
                    startTextSize = graphics.MeasureString(startText, new Font("Arial", fontSize));
                    shotLineTextSize = graphics.MeasureString(shotLineText, new Font("Arial", fontSize));
                }
                shotLineWidth = (int)shotLineTextSize.Width;
                // Example: Height 300 and text height 30 give a close line at 135, an open line at
                // 195, upper text at 105 and lower text at 165, so the CBB labels sit between the
                // two lines.
                upperLineYCoord = (int)(this.Height / 2 - (shotLineTextSize.Height / 2));
                lowerLineYCoord = (int)(upperLineYCoord + (shotLineTextSize.Height * 2));

                upperTextYCoord = (int)(upperLineYCoord - shotLineTextSize.Height);
                lowerTextYCoord = (int)(lowerLineYCoord - shotLineTextSize.Height);

                drawFont = new Font("Arial", fontSize);
                inited = true;
            }
            Invalidate();
        }
        /// <summary>
        /// Tries shots 1 to 6. For each shot, the first CBB in index order that reaches the shot,
        /// trips and passes the jump rule draws it. shotPointer then jumps to that CBB's value, so
        /// the next search starts one past it, and cycle counts the shots drawn.
        /// </summary>
        void createGraph(Graphics graphics)
        {
            drawGraphStart(graphics);
            int cycle = 1;
            for (int shotPointer = 1; shotPointer <= 6; shotPointer++)
            {
                for (int CBB = 0; CBB < 7; CBB++)
                {
                    int trip = -1;
                    // trip stays -1 when the CBB does not reach this shot or no pressed init
                    // matches.
                    if (shotNumberCBB[CBB] >= shotPointer)
                    {
                        for (int initNumber = 0; initNumber < 6; initNumber++)
                        {
                            if (simulationInitButtonStates[initNumber])
                            {
                                // Once a block match sets trip to 0, no later init match can raise
                                // it again, so a pressed init that is blocked for this CBB keeps
                                // it from tripping.
                                if (trip < 0 && initSettingsCheckBoxValues[CBB][initNumber])
                                {
                                    trip = 1;
                                }
                                if (blockSettingsCheckBoxValues[CBB][initNumber])
                                {
                                    trip = 0;
                                }
                            }
                        }
                    }
                    if (trip == 1)
                    { 
                        // Example: values {1,3} with shotJump false. Shot 1 draws for CBB 1, then
                        // at cycle 2 the value 3 of CBB 2 does not match, so nothing more is
                        // drawn. With shotJump true it draws as shot 3 at cycle 2, and the search
                        // continues at shot 4.
                        if (shotJump || (cycle == shotNumberCBB[CBB]))
                        {
                            shotPointer = shotNumberCBB[CBB];
                            drawShot(graphics, cycle, shotPointer, CBB + 1);
                            cycle++;
                            break;
                        }
                    }
                }
            }
            // Shot number 0 makes drawShot write the final trip text with no CBB label and no
            // closing segment.
            for (int initNumber = 0; initNumber < 6; initNumber++)
            {
                if (simulationInitButtonStates[initNumber])
                {
                    drawShot(graphics, cycle, 0, 0);
                    break;
                }
            }
            // Resetting here lets the next OnPaint start from the left edge and draw the start
            // labels again.
            currentDrawXCoord = 0;
            start = true;
        }
        void drawGraphStart(Graphics graphics)
        {
            if (start)
            {
                SizeF closeSize = graphics.MeasureString(CBCloseString, drawFont);
                SizeF openSize = graphics.MeasureString(CBOpenString, drawFont);
                
                if (closeSize.Width > openSize.Width)
                {
                    stringSize = closeSize;
                }
                else
                {
                    stringSize = openSize;
                }

                graphics.DrawString(CBCloseString, drawFont, cbCloseDrawBrush, currentDrawXCoord, upperTextYCoord);
                graphics.DrawString(CBOpenString, drawFont, cbOpenDrawBrush, currentDrawXCoord, lowerTextYCoord);

                // Moves past the labels, then draws half a column of close line before the first
                // shot.
                currentDrawXCoord += (int)stringSize.Width;
                //Флаг, положен част от краят на линията
                linePen = new Pen(cbCloseDrawBrush.Color);
                linePen.Width = horizontalLineThickness;
                graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord + shotLineWidth / 2, upperLineYCoord);
                linePen.Dispose();
                currentDrawXCoord += (shotLineWidth / 2);
                start = false;
             }
        }
        /// <summary>
        /// Draws one open period: a vertical step down, then an open line one column wide with the
        /// texts centred over it. Unless this is the final trip, it then draws a step back up and
        /// half a column of close line.
        /// </summary>
        void drawShot(Graphics graphics, int cycle, int shotPointer, int CBB)
        {         
            string upperText = "";
            string lowerText = "";
            bool finalTrip = false;
            // Equal cycle and shot numbers give a plain label; a jumped shot, where they differ,
            // is shown in quotes.
            if (cycle == shotPointer)
            {
                upperText = shotString + shotPointer;
            }
            else if (shotPointer == 0)
            {
                upperText = finalTripString;
                finalTrip = true;
            }
            else
            {
                upperText = "\"" + shotString + shotPointer + "\"";
            }
            if (shotPointer > 0)
            {
                lowerText = CBBString + CBB;
            }
            SizeF upperTextSize = graphics.MeasureString(upperText, drawFont);
            SizeF lowerTextSize = graphics.MeasureString(lowerText, drawFont);

            // Both texts are centred on the middle of the open line drawn below.
            graphics.DrawString(upperText, drawFont, textDrawBrush, currentDrawXCoord + shotLineWidth / 2 - (int)(upperTextSize.Width / 2), upperTextYCoord);
            graphics.DrawString(lowerText, drawFont, textDrawBrush, currentDrawXCoord + shotLineWidth / 2 - (int)(lowerTextSize.Width / 2), lowerTextYCoord);

            //Вертикалния старт на линията
            linePen = new Pen(verticalLineColor);
            linePen.Width = verticalLineThickness;
            graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord, lowerLineYCoord);
            linePen.Dispose();
            //Линия за отваряне
            linePen = new Pen(cbOpenDrawBrush.Color);
            linePen.Width = horizontalLineThickness;
            graphics.DrawLine(linePen, currentDrawXCoord, lowerLineYCoord, currentDrawXCoord + shotLineWidth, lowerLineYCoord);
            linePen.Dispose();
            //Промяна на начално и крайна точка за следващата линия
            currentDrawXCoord = currentDrawXCoord + shotLineWidth;
            if (!finalTrip)
            {
                //Вертикално сечение
                linePen = new Pen(verticalLineColor);
                linePen.Width = verticalLineThickness;
                graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord, lowerLineYCoord);
                linePen.Dispose();
                //Линия за затваряне
                linePen = new Pen(cbCloseDrawBrush.Color);
                linePen.Width = horizontalLineThickness;
                graphics.DrawLine(linePen, currentDrawXCoord, upperLineYCoord, currentDrawXCoord + shotLineWidth/2, upperLineYCoord);
                linePen.Dispose();
                //Промяна на крайна точка за следващата линия
                currentDrawXCoord = currentDrawXCoord + (shotLineWidth / 2);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!inited) return; // Mono paints before the first simulation.
            graphics = e.Graphics;
            // The graph is redrawn in full on a white background on every paint, using the inputs
            // stored by the last simulate call.
            graphics.FillRectangle(Brushes.White, this.ClientRectangle);
            createGraph(graphics);
        }
    }
}
