/*
 * Runs app startup in a fixed order (config, services, start) and keeps one service per declared
 * type in a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public abstract class BaseApp : AppMono
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void LoadGame()
        {
            ConfigApp();
            SetAllServices();
            StartApp();
        }

        protected abstract void ConfigApp();

        protected abstract void SetAllServices();

        protected abstract void StartApp();

        protected void AddService<T>(T service)
        {
            services[typeof(T)] = service;
        }

        protected T Get<T>()
        {
            // The key is the compile-time T, and an unregistered T throws KeyNotFoundException.
            return (T)services[typeof(T)];
        }
    }
}
