/*
 * Hosts the game window. Key presses set and clear bits in World's input mask, and a timer
 * advances the world five steps per event and asks for a repaint, which draws the world. The 640
 * by 480 client area matches the screen center and wall bounds that Camera and World assume.
 */
namespace Moss
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	class NorsaRenForm : Form
	{
		Timer timer;
		World world;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
			// Only the held state is stored here; InputControl.Tick later derives edges from it.
			case Keys.Left: world.Input.Input |= Buttons.Left; break;
			case Keys.Right: world.Input.Input |= Buttons.Right; break;
			case Keys.Space: world.Input.Input |= Buttons.Fission; break;
			case Keys.Enter: world.Input.Input |= Buttons.Guide; break;
			case Keys.H: world.Input.Input |= Buttons.Help; break;
			case Keys.X: world.Input.Input |= Buttons.Add; break;
			case Keys.Z: world.Input.Input |= Buttons.Remove; break;
			case Keys.Up:
			case Keys.Y: break;
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
			case Keys.Left: world.Input.Input &= ~Buttons.Left; break;
			case Keys.Right: world.Input.Input &= ~Buttons.Right; break;
			case Keys.Space: world.Input.Input &= ~Buttons.Fission; break;
			case Keys.Enter: world.Input.Input &= ~Buttons.Guide; break;
			case Keys.H: world.Input.Input &= ~Buttons.Help; break;
			case Keys.X: world.Input.Input &= ~Buttons.Add; break;
			case Keys.Z: world.Input.Input &= ~Buttons.Remove; break;
			case Keys.Up:
			case Keys.Y: break;
			}
		}
		
		protected override void OnLoad(EventArgs e)
		{
			this.Text = "NorsaRen";

			this.ClientSize = new Size(640, 480);

			// These styles make the form paint only in OnPaint, through an off-screen buffer, so
			// frames do not flicker.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			this.world = new World();
			this.timer = new Timer();
			// Forms timer events run on the UI thread, so world ticks never overlap painting.
			this.timer.Interval = 10;
			this.timer.Tick += new EventHandler(Tick);
			this.timer.Start();
		}

		private void Tick(object sender, EventArgs e)
		{
			// Invalidate only queues the repaint, which runs after this handler returns and shows
			// the state after all five ticks.
			this.Invalidate();

			this.world.Tick();
			this.world.Tick();
			this.world.Tick();
			this.world.Tick();
			this.world.Tick();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			this.world.Draw(e.Graphics);
		}
    }
}
