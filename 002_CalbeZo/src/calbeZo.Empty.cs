namespace CalbeZo
{
    public partial class calbeZo
 	{
 	}
}
