/*
 * Owns the mosses, camera, input and overlap search and advances them one step per Tick. Each step
 * reads input, resets accelerations, and applies flips, fission, gathering and tilt. It then steps
 * the mosses and fuses any that touch. Gravity comes from the camera's rotation, so tilting the
 * view tilts the world, and Draw shows a playfield that matches the walls Collide enforces.
 */
namespace Moss
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;

	public class World
	{
		/// <summary>
		/// Releasing Space after fewer ticks than this splits the mosses, and a longer hold merges
		/// them all.
		/// </summary>
		const int ShortClickTicks = 50;
		const int MaxFlipChargeTicks = 150;
        const float decayVelocity = -0.2f;
        const int MaxMossAmount = 20;

		readonly Mosses mosses;
		readonly Bodies Bodies = new Bodies();

		public bool GuideVisible = true;

		Random r = new Random();
		
		Camera camera;

		public InputControl Input = new InputControl();
		/// <summary>
		/// The InputControl events set these inside Input.Tick, and later steps of the same Tick
		/// use them and reset them to zero.
		/// </summary>
		int flipCharge;
		int fissionCharge;
		bool fusioning;

		Font font = new Font("Arial", 10, GraphicsUnit.Pixel);
		Font amountFont = new Font("Impact", 24, GraphicsUnit.Pixel);

		public World()
		{
			this.mosses = new Mosses(this);
			this.camera = new Camera(this);

			this.mosses.Add(new Moss(this, 10));

			this.Input.OnFlipUp += SetFlip;
			this.Input.OnFissionUp += SetFissionUp;
			this.Input.OnFusionDown += SetFusionDown;
		}

		public Mosses Mosses
		{
			get
			{
				return this.mosses;
			}
		}

		private void SetFlip(int flipCharge)
		{
			this.flipCharge = flipCharge;
		}

		private void SetFissionUp(int fissionCharge)
		{
			this.fissionCharge = fissionCharge;
		}

		private void SetFusionDown(int fusionCharge)
		{
			this.fusioning = true;
		}

		private void FissionFusion(int fissionPower)
		{
			if (fissionPower < ShortClickTicks)
			{
                this.mosses.Fission(r);
			}
			else
			{
				int amount = this.mosses.Amount;
				if (amount > 1)
				{
					// RemoveAt(i--) cancels the loop's increment, so every moss moves into list
					// and the collection is empty before the single fused moss is added.
					List<Moss> list = new List<Moss>(this.mosses.Count);
					for (int i = 0; i < this.mosses.Count; i++)
					{
						list.Add(this.mosses[i]);
						this.mosses.RemoveAt(i--);
					}

					this.mosses.Add(this.mosses.Fuse(list, amount));
				}
			}
		}

		private void Flip(int flipPower)
		{
            Dot f = Gravity;
            // Example: a 200-tick hold clamps to 150, so f is gravity times -750 against landed
            // mosses, and the camera shakes by gravity times 375.
            if (flipPower > MaxFlipChargeTicks) flipPower = MaxFlipChargeTicks;
            f.Scale(flipPower * -5);
			for (int i = 0; i < this.mosses.Count; i++)
			{
				if (this.mosses[i].Landing)
				{
					this.mosses[i].AddAccelaration(f);
				}
			}

			f.Scale(-0.5f);
			this.camera.AddQuake(f);
		}

        public void Collide(Particle particle)
        {
			// Each wall clamps the position and scales velocity by -0.2, so (0, 10) into the floor
			// leaves (0, -2). A corner passes two tests and keeps 0.04 of its velocity with the
			// sign restored.
			if (particle.Point.X <= 64)
			{
				particle.Point.X = 64;
				particle.Velocity.Scale(decayVelocity);
				particle.Landing = true;
			}
			if (particle.Point.Y <= 64)
			{
				particle.Point.Y = 64;
				particle.Velocity.Scale(decayVelocity);
				particle.Landing = true;
			}
			if (particle.Point.X >= 640 - 64)
			{
				particle.Point.X = 640 - 64;
				particle.Velocity.Scale(decayVelocity);
				particle.Landing = true;
			}
			if (particle.Point.Y >= 480 - 64)
			{
				particle.Point.Y = 480 - 64;
				particle.Velocity.Scale(decayVelocity);
				particle.Landing = true;
			}
        }

        public void Tick()
        {
			// Uses Down from the previous Input.Tick, so the toggle lands one tick after Enter is
			// pressed and still happens once per press.
			if ((Input.Down & Buttons.Guide) == Buttons.Guide)
			{
				this.GuideVisible = !this.GuideVisible;
			}

			this.camera.Tick();

			this.Input.Tick();

			if ((Input.Down & Buttons.Add) != 0)
			{
				// The second test reads Amount again after Decrement, so a press at the cap can
				// still run Increment.
				if (this.mosses.Amount >= MaxMossAmount)
				{
					this.mosses.Decrement();
				}
				
				if (this.mosses.Amount < MaxMossAmount)
				{
					this.mosses.Increment();
				}
			}
			
			if ((Input.Down & Buttons.Remove) != 0)
			{
				this.mosses.Decrement();
			}


			// Accelerations are reset before Flip adds to them, so its impulse reaches this tick's
			// step.
			for (int i = 0; i < this.mosses.Count; i++)
			{
				this.mosses[i].ResetAccelarationByRecentGravity();
			}

			if (flipCharge > 0)
			{
				this.Flip(flipCharge);
				flipCharge = 0;
			}

			if (fissionCharge > 0)
			{
				this.FissionFusion(fissionCharge);
				fissionCharge = 0;
			}

			// OnFusionDown sets this on every tick Space is held, so gathering and fusing repeat
			// while it stays down.
			if (fusioning)
			{
				this.mosses.Gather();
			}
			
			if ((Input.Input & Buttons.Left) != 0)
			{
                camera.Rotation--;
            }

			if ((Input.Input & Buttons.Right) != 0)
			{
                camera.Rotation++;
            }

			for (int i = 0; i < this.mosses.Count; i++)
			{
				this.mosses[i].Tick();
			}

			if (this.fusioning)
			{
				List<Moss> fused = new List<Moss>();
				// Mark keeps each moss in at most one fusion per tick; marked mosses are then
				// removed and the fused results added.
				foreach (Pair<Spring> pair in Bodies.ApproachedSprings(mosses.EdgeSprings))
				{
					if (!pair.l.Owner.Mark && !pair.r.Owner.Mark)
					{
						Moss f = Moss.Fuse(this, pair.l, pair.r);
						fused.Add(f);
						pair.l.Owner.Mark = true;
						pair.r.Owner.Mark = true;
					}
				}

				for (int i = 0; i < this.mosses.Count; i++)
				{
					if (this.mosses[i].Mark)
					{
						this.mosses.RemoveAt(i--);
					}
				}

				this.mosses.AddRange(fused);

				this.fusioning = false;
			}
        }

		public Dot Gravity
		{
			get
			{
				// GDI+ Elements are m11, m12, m21, m22, dx, dy. Here (m12, m22) is the world
				// direction pointing down the screen, with length equal to the zoom, so at
				// rotation 0 and zoom 1 it is (0, 1).
				float[] elem = this.camera.Matrix.Elements;
				return new Dot(elem[1], elem[3]);
			}
		}

        public void Draw(Graphics g)
        {
            g.Transform = this.camera.Matrix;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            g.Clear(Color.Green);

            // Uses the same 64-pixel margins that Collide enforces, drawn in world coordinates.
            g.FillRectangle(Brushes.LightGreen, new Rectangle(64, 64, 640 - 64 * 2, 480 - 64 * 2));

            this.mosses.Draw(g);

            // Help is drawn after the reset so it stays fixed on screen.
            g.ResetTransform();

        	DrawHelp(g);
        }

        public void DrawHelp(Graphics g)
        {
            g.DrawString("[←] or [→] : Tilt", this.font, Brushes.White, new PointF(10, 10));
            g.DrawString("[←]+[→] : Flip", this.font, Brushes.White, new PointF(10, 20));
            g.DrawString("[Space] : Fission / Fusion", this.font, Brushes.White, new PointF(10, 30));
            g.DrawString("[Enter] : Toggle Skeletal", this.font, Brushes.White, new PointF(10, 40));
            g.DrawString("[Z] : Decrement", this.font, Brushes.White, new PointF(10, 50));
            g.DrawString("[X] : Increment", this.font, Brushes.White, new PointF(10, 60));

			g.DrawString(this.mosses.Amount.ToString(), this.amountFont, Brushes.White, new PointF(200, 10));

			g.DrawString("NorsaRen Ver. 2005-12-20 © 2005 RALRORIO", this.font, Brushes.LightGray, new PointF(10, g.ClipBounds.Height - 20));
		}
	}
}
