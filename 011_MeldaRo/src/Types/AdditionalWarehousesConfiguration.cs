using System.Collections.Generic;

namespace MeldaRo.Types
{
    /// <summary>
    /// Stock for additional shop warehouses (aaWarehouses endpoint): maps the Broker's availability
    /// ids to shop warehouse ids, optionally behind HTTP Basic authentication.
    /// </summary>
    public class AdditionalWarehousesConfiguration
    {
        public string basic_auth_login;
        public string basic_auth_password;
        /// <summary>Do not send the main stock when the additional warehouses are written.</summary>
        public bool skipMainWarehouse;
        public Dictionary<string, int> warehouse_mapping = new Dictionary<string, int>();

        public bool Ready()
        {
            return warehouse_mapping != null && warehouse_mapping.Count > 0;
        }
    }
}
