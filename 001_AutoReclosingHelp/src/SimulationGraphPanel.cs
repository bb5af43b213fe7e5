using System.Windows.Forms;
using System.Drawing;
namespace AutoReclosingHelp
{
    public class SimulationGraphPanel : Panel
    {
        System.Resources.ResourceManager resourceManager;
        private bool start;
        //Потребителски данни
        private int[] shotNumberCBB;
        private bool[][] initSettingsCheckBoxValues;
        private bool[][] blockSettingsCheckBoxValues;
        private bool shotJump;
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
        int shotLineWidth;
        //Размери
        bool inited;
        Graphics graphics;
        int currentDrawXCoord;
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
                string m4 = CBCloseString;
                string m5 = shotString + 0;
                SizeF m4Size = graphics.MeasureString(CBCloseString, new Font("Arial", fontSize));
                SizeF m5Size = graphics.MeasureString(shotString + 0, new Font("Arial", fontSize));
                SizeF m6Size = graphics.MeasureString(CBOpenString, new Font("Arial", fontSize));
                if (m6Size.Width > m4Size.Width)
                {
                    m4 = CBOpenString;
                    m4Size = graphics.MeasureString(CBOpenString, new Font("Arial", fontSize));
                }
                SizeF CBBSize = graphics.MeasureString(CBBString + 0, new Font("Arial", fontSize));
                if (CBBSize.Width > m5Size.Width)
                {
                    m5 = CBBString + 0;
                    m5Size = graphics.MeasureString(CBBString + 0, new Font("Arial", fontSize));
                }
                SizeF finalTripSize = graphics.MeasureString(finalTripString, new Font("Arial", fontSize));
                if (finalTripSize.Width > m5Size.Width)
                {
                    m5 = finalTripString;
                    m5Size = graphics.MeasureString(finalTripString, new Font("Arial", fontSize));
                }
                while (fontSize > 1 && m5Size.Width + 10 > (this.Width - m4Size.Width) / 8)
                {
                    fontSize--;
                    m4Size = graphics.MeasureString(m4, new Font("Arial", fontSize));
                    m5Size = graphics.MeasureString(m5, new Font("Arial", fontSize));
                }
                shotLineWidth = (int)m5Size.Width;
                upperLineYCoord = (int)(this.Height / 2 - (m5Size.Height / 2));
                lowerLineYCoord = (int)(upperLineYCoord + (m5Size.Height * 2));

                upperTextYCoord = (int)(upperLineYCoord - m5Size.Height);
                lowerTextYCoord = (int)(lowerLineYCoord - m5Size.Height);

                drawFont = new Font("Arial", fontSize);
                inited = true;
            }
            Invalidate();
        }
        void createGraph(Graphics graphics)
        {
            drawGraphStart(graphics);
            int cycle = 1;
            for (int shotPointer = 1; shotPointer <= 6; shotPointer++)
            {
                for (int CBB = 0; CBB < 7; CBB++)
                {
                    int trip = -1;
                    if (shotNumberCBB[CBB] >= shotPointer)
                    {
                        for (int initNumber = 0; initNumber < 6; initNumber++)
                        {
                            if (simulationInitButtonStates[initNumber])
                            {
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
            for (int initNumber = 0; initNumber < 6; initNumber++)
            {
                if (simulationInitButtonStates[initNumber])
                {
                    drawShot(graphics, cycle, 0, 0);
                    break;
                }
            }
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
        void drawShot(Graphics graphics, int cycle, int shotPointer, int CBB)
        {         
            string m4 = "";
            string m5 = "";
            bool finalTrip = false;
            if (cycle == shotPointer)
            {
                m4 = shotString + shotPointer;
            }
            else if (shotPointer == 0)
            {
                m4 = finalTripString;
                finalTrip = true;
            }
            else
            {
                m4 = "\"" + shotString + shotPointer + "\"";
            }
            if (shotPointer > 0)
            {
                m5 = CBBString + CBB;
            }
            SizeF m4Size = graphics.MeasureString(m4, drawFont);
            SizeF m5Size = graphics.MeasureString(m5, drawFont);

            graphics.DrawString(m4, drawFont, textDrawBrush, currentDrawXCoord + shotLineWidth / 2 - (int)(m4Size.Width / 2), upperTextYCoord);
            graphics.DrawString(m5, drawFont, textDrawBrush, currentDrawXCoord + shotLineWidth / 2 - (int)(m5Size.Width / 2), lowerTextYCoord);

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
            graphics.FillRectangle(Brushes.White, this.ClientRectangle);
            createGraph(graphics);
        }
    }
}
