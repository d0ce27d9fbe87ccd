namespace KyGame.Tests
{
	/// <summary>The game has a global Assert class of its own; inside the tests' namespace Assert is xunit's.</summary>
	class Assert : Xunit.Assert { }
}
