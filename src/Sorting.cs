/// <summary>
/// Pairs a sorting layer name with an order for spawned renderers.
/// </summary>
public class Sorting
{
	public string layer;

	public int order;

	public Sorting(string Layer, int Order)
	{
		this.layer = Layer;
		this.order = Order;
	}
}
