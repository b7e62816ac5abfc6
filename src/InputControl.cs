namespace Moss
{
	using System;

	/// <summary>
	/// Turns the held-button mask into per-tick press and release edges and hold counts, raising
	/// events that World subscribes to for flip and fission charges.
	/// </summary>
	public class InputControl
	{
		public Buttons Input;
		public Buttons Down;
		public Buttons Up;

		public event Action<int> OnFlipUp;
		public event Action<int> OnFissionUp;
		public event Action<int> OnFusionDown;

		Buttons Old;
		int flipCharge;
		int fissionCharge;
		public void Tick()
		{
			// Compares against Old, which must be updated last.
			Down = Input & ~Old;
			Up = ~Input & Old;

			if ((Input & Buttons.Flip) == Buttons.Flip)
			{
				flipCharge++;
			}
			if ((Up & Buttons.Flip) != 0)
			{
				if (OnFlipUp != null)
				{
					OnFlipUp(flipCharge);
				}
				flipCharge = 0;
			}

			// Fires with the count before the increment, so a three-tick hold sends 0, 1 and 2,
			// and OnFissionUp gets 3 on release.
			if ((Input & Buttons.Fission) == Buttons.Fission)
			{
				if (OnFusionDown != null)
				{
					OnFusionDown(fissionCharge);
				}
				fissionCharge++;
			}
			if ((Up & Buttons.Fission) != 0)
			{
				if (OnFissionUp != null)
				{
					OnFissionUp(fissionCharge);
				}
				fissionCharge = 0;
			}

			Old = Input;
		}
	}
}
