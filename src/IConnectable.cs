/// <summary>
/// Lets objects link to one another and report whether a link exists.
/// </summary>
public interface IConnectable {

	bool ConnectedTo(IConnectable other);
	void ConnectTo(IConnectable other);
}
