/// <summary>
/// Subclass of WeaponPC_Bullet whose initialization just calls the base.
/// </summary>
public class WeaponPC_Arrows : WeaponPC_Bullet
{
	public override void InitializeComponent()
	{
		base.InitializeComponent();
	}
}
