// Stand-in for Zenject: containers that fill [Inject] fields, and the project and scene contexts
// that install a scene's MonoInstallers and inject all of its components when they wake.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
	public class InjectAttribute : Attribute { }

	public class DiContainer
	{
		readonly DiContainer parent;
		internal readonly Dictionary<Type, object> bound = new Dictionary<Type, object>();

		public DiContainer(DiContainer parent = null)
		{
			this.parent = parent;
			bound[typeof(DiContainer)] = this;
		}

		object Resolve(Type type) => bound.TryGetValue(type, out var value) ? value
			: parent != null ? parent.Resolve(type) : throw new InvalidOperationException("Unable to resolve " + type);

		public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(this);

		public void Inject(object injectable)
		{
			for (var t = injectable.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(InjectAttribute))) f.SetValue(injectable, Resolve(f.FieldType));
		}

		public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
		{
			var clone = (GameObject)Object.Instantiate(prefab, position, rotation, parentTransform);
			foreach (var c in clone.GetComponents<Component>()) Inject(c);
			return clone;
		}

		internal static DiContainer Install(DiContainer parent, IEnumerable<Component> components)
		{
			var container = new DiContainer(parent);
			var list = components.ToList();
			foreach (var installer in list.OfType<MonoInstaller>())
			{
				container.Inject(installer);
				installer.InstallBindings();
			}
			list.ForEach(container.Inject);
			return container;
		}
	}

	public class ConcreteIdBinderGeneric<TContract>
	{
		readonly DiContainer container;
		internal ConcreteIdBinderGeneric(DiContainer container) => this.container = container;

		public ConcreteIdBinderGeneric<TContract> FromComponentInHierarchy(bool includeInactive = true)
		{
			container.bound[typeof(TContract)] = Object.FindObjectOfType(typeof(TContract), includeInactive)
				?? throw new InvalidOperationException("No " + typeof(TContract) + " in the hierarchy");
			return this;
		}
		public ConcreteIdBinderGeneric<TContract> AsSingle() => this;
		public ConcreteIdBinderGeneric<TContract> NonLazy() => this;
	}

	public abstract class MonoInstaller : MonoBehaviour
	{
		[Inject] protected DiContainer Container;
		public abstract void InstallBindings();
	}

	/// <summary>On the kept object: installs and injects its components when it wakes.</summary>
	public class ProjectContext : MonoBehaviour
	{
		internal static DiContainer container;
		void Awake() => container = DiContainer.Install(null, gameObject.GetComponents<Component>());
	}

	/// <summary>Added last to a scene: installs and injects every component of the scene when it wakes.</summary>
	public class SceneContext : MonoBehaviour
	{
		void Awake() => DiContainer.Install(ProjectContext.container,
			Object.FindObjectsOfType<Component>(true).Where(c => !c.gameObject.Kept));
	}
}
