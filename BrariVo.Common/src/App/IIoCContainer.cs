/*
 * Container contract that AppStarter configures at startup and disposes at exit, with
 * child-container creation.
 */
using System;
using Unity;

namespace BrariVo.Common.App
{
	public interface IIoCContainer : IDisposable
	{
		void Configure();

		IUnityContainer CreateChildContainer();
	}
}
