/*
 * Ties ResourceValueBase<T> to this assembly's Resources.ResourceManager. The nested Activator
 * makes the base class's creation-by-name produce ResourceValue<T>, so lookups resolve against
 * these resources.
 */
namespace LorsaRa.Products.WPF
{
    using System;
    using System.Resources;
    using LorsaRa.Common.Collections;
    using LorsaRa.Products.WPF.Properties;

	public class ResourceValue<T> : ResourceValueBase<T>
	{
        public new class Activator : ResourceValueBase<T>.Activator
        {
            protected override ResourceValueBase<T> DoCreateObject(string name)
            {
                return new ResourceValue<T>(name);
            }
        }


		public ResourceValue(string name)
			: base(name)
		{
		}

        protected override ResourceManager ResourceManager
        {
            get { return Resources.ResourceManager; }
        }
	}
}
