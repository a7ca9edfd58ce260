// Stand-in for MethodDecorator.Fody's interface. The Fody weaver that calls these members around
// a decorated method is not rebuilt: a caller does the woven code's part by hand.
using System;
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces
{
    public interface IMethodDecorator
    {
        void Init(object instance, MethodBase method, object[] args);
        void OnEntry();
        void OnExit();
        void OnException(Exception exception);
    }
}
