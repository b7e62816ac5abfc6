/*
 * Draws a face in the owning moss's local frame and animates its mouth between two fixed
 * four-point shapes. Tick moves MouthOpening by 0.125 toward 0 while the owner is landing and
 * toward 1 while it is airborne, then blends mouthPoints. Draw composes the owner's Matrix with
 * the current transform and restores the old one afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Moss
{
    public class MossFace
    {
        public MossFace(Moss owner)
        {
            this.owner = owner;
        }

        private Moss owner;

        private RectangleF eyeBallRectangleL = new RectangleF(-13, 12, 6, 6);
        private RectangleF eyeBallRectangleR = new RectangleF(7, 12, 6, 6);

        /// <summary>
        /// Each pupil is 5 by 5, set 0.5 inside its 6 by 6 eyeball.
        /// </summary>
        private RectangleF eyeRectangleL = new RectangleF(-12.5f, 12.5f, 5, 5);
        private RectangleF eyeRectangleR = new RectangleF(7.5f, 12.5f, 5, 5);

        private RectangleF eyeHighlightRectangleL = new RectangleF(-12.5f, 12.5f, 2.5f, 2.5f);
        private RectangleF eyeHighlightRectangleR = new RectangleF(7.5f, 12.5f, 2.5f, 2.5f);

        private PointF[] mouthPoints = new PointF[4];
        private readonly static PointF[] panicMouthPoints = new[]{
            new PointF(0, 20),
            new PointF(5, 28),
            new PointF(0, 35),
            new PointF(-5, 28),
        };
        private readonly static PointF[] smileMouthPoints = new[]{
            new PointF(0, 30),
            new PointF(12, 25),
            new PointF(0, 30),
            new PointF(-12, 25),
        };
        /// <summary>
        /// This is the blend weight passed to Dot.Lerp, clamped to 0..1; a full swing takes 8
        /// ticks.
        /// </summary>
        private float MouthOpening;

        public void Tick()
        {
            if (owner.Landing)
            {
                MouthOpening = System.Math.Max(0, MouthOpening - 0.125f);
            }
            else
            {
                MouthOpening = System.Math.Min(1, MouthOpening + 0.125f);
            }
            Dot.Lerp(mouthPoints, panicMouthPoints, smileMouthPoints, MouthOpening);
        }

        public void Draw(Graphics g)
        {
            var oldMatrix = g.Transform;
            // Set as a whole rather than by MultiplyTransform, which libgdiplus loses under a clip.
            var matrix = owner.Matrix.Clone();
            // Append applies the moss frame first and the existing transform after, so the face
            // follows the moss wherever the caller has placed the scene.
            matrix.Multiply(oldMatrix, MatrixOrder.Append);
            g.Transform = matrix;
            matrix.Dispose();

            // Fill order sets the layering: white eyeballs first, then black pupils, then white
            // highlights on top.
            g.FillEllipse(Brushes.White, eyeBallRectangleL);
            g.FillEllipse(Brushes.White, eyeBallRectangleR);
            g.FillEllipse(Brushes.Black, eyeRectangleR);
            g.FillEllipse(Brushes.Black, eyeRectangleL);
            g.FillEllipse(Brushes.White, eyeHighlightRectangleL);
            g.FillEllipse(Brushes.White, eyeHighlightRectangleR);

            using (var gp = new GraphicsPath())
            {
                gp.AddClosedCurve(mouthPoints, 0.8f);
                g.FillPath(Brushes.RosyBrown, gp);
                g.DrawPath(Pens.DarkOrange, gp);
            }

            g.Transform = oldMatrix;
            oldMatrix.Dispose();
        }



    }
}
