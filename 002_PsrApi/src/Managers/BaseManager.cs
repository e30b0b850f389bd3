/*
 * Base for managers that share one required PsrApi instance, rejecting null and exposing its
 * encryption manager.
 */
using System;

namespace PsrApi.Managers
{
    public abstract class BaseManager
    {
        protected readonly PsrApi _psrApi;

        protected BaseManager(PsrApi psrApi)
        {
            _psrApi = psrApi ?? throw new ArgumentNullException(nameof(psrApi), "An instance of PsrApi is required.");
        }

        protected EncryptionManager EncryptionManager => _psrApi.EncryptionManager;
    }
}
