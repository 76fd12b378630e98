/*
 * Keeps a set of Object3D instances keyed by their Name and keeps each object's Group
 * back-reference in step with it. AddObject moves an object out of any group it was in before,
 * RemoveObject clears the link, and Dispose disposes every member and then empties the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SlimDXRenderSystem.Core
{
	public class Group : Movable
	{
		Dictionary<string, Object3D> objects;

		[CategoryAttribute("Relationship"), ReadOnlyAttribute(true)]
		public Dictionary<string, Object3D> Objects
		{
			get { return objects; }
			set { objects = value; }
		}

		[CategoryAttribute("Information")]
		public int NumberOfObjects
		{
			get { return objects.Count(); }
		}

		public Group(string name)
		{
			this.Name = name;
			objects = new Dictionary<string, Object3D>();
		}

		public void AddObject(Object3D obj)
		{
			// A name already present blocks the add entirely, even for a different object with
			// that name.
			if (!objects.ContainsKey(obj.Name)) {
				objects.Add(obj.Name, obj);
				if (obj.Group != null) obj.Group.RemoveObject(obj);
				obj.Group = this;
			}
		}

		public void RemoveObject(Object3D obj)
		{
			if (objects.ContainsKey(obj.Name)) {
				objects.Remove(obj.Name);
				obj.Group = null;
			}
		}

		public void Dispose()
		{
			foreach (Object3D obj in objects.Values) {
				obj.Dispose();
			}
			objects.Clear();
		}
	}
}
