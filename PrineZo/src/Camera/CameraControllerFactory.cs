namespace PrineZo.Camera
{
    /// <summary>
    /// Builds the camera controller for a booth's connection.
    ///
    /// Only Reolink cameras are supported; any other kind is refused here, with its name,
    /// rather than failing later when a booth tries to frame somebody.
    /// </summary>
    public static class CameraControllerFactory
    {
        /// <param name="trustNewCertificate">Passed on to <see cref="ReolinkCameraController"/>.</param>
        public static ICameraController Create(CameraConnection connection, bool trustNewCertificate = false)
        {
            ArgumentNullException.ThrowIfNull(connection);

            // An unset connection is refused before the kind is looked at.
            if (!connection.IsSetUp)
            {
                throw new CameraException(CameraFailure.NotSetUp, "No camera address is saved in App Settings.");
            }

            // The kind is normalised before comparing, and the normalised name is what the error
            // shows.
            string kind = CameraKinds.Normalize(connection.Kind);

            // The comparison ignores case, so any casing of the name that normalising leaves picks
            // the same controller.
            if (string.Equals(kind, "Reolink", StringComparison.OrdinalIgnoreCase))
            {
                return new ReolinkCameraController(connection, trustNewCertificate);
            }

            throw new CameraException(CameraFailure.NotSupported,
                "Camera kind \"" + kind + "\" is not supported yet.");
        }
    }
}
