/*
 * Pairs a path string with a model of type T. SetLinkedModel stores null when the given node is
 * not a T.
 */
using System;

public class SimpleModelLink<T> : IModelLink, ICloneable where T : DataNode
{
	public T		Model;
	public string	Path = string.Empty;

	public SimpleModelLink(string link) { this.Path = link; }
	public SimpleModelLink() { }

	public string GetLinkPath()
	{
		return this.Path;
	}

	public void SetLinkedModel(DataNode model)
	{
		this.Model = model as T;
	}

	public object Clone()
	{
		// The copy shares the same Model reference.
		return new SimpleModelLink<T>(this.Path) { Model = this.Model };
	}
}
