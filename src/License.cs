/*
 * Holds the license-check reply that LicenseManager deserializes from JSON. The property names
 * match the reply's keys, and validity is judged only from success and license.
 */
namespace FlashPlayerUpdater
{
    public class License
    {
        public bool success { get; set; }
        public string error { get; set; }
        public string license_limit { get; set; }
        public int site_count { get; set; }
        public string expires { get; set; }
        public string activations_left { get; set; }
        public string license { get; set; }
        public string item_name { get; set; }
        public string payment_id { get; set; }
        public string customer_name { get; set; }
        public string customer_email { get; set; }
    }
}
