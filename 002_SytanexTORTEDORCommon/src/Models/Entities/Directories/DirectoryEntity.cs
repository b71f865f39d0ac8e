namespace Sytanex.TORTEDOR.Models.Entities.Directories
{
    /// <summary>
    /// One contact of the directory. The field mappings name its properties (PropertyName), so a
    /// source fills them and the grid shows them by those names.
    /// </summary>
    public class DirectoryEntity
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }

        public string Department { get; set; }

        public string Mail { get; set; }

        public string PhoneNBR { get; set; }

        public string MobileNBR { get; set; }

        public string HomeNBR { get; set; }

        public string ManagerId { get; set; }

        public string PartitionName { get; set; }

        /// <summary>
        /// The number the contact is called on: the business number, else the mobile, else the
        /// home number.
        /// </summary>
        public string Number
        {
            get
            {
                if (!string.IsNullOrEmpty(PhoneNBR))
                    return PhoneNBR;
                return !string.IsNullOrEmpty(MobileNBR) ? MobileNBR : HomeNBR;
            }
        }

        public Partition Partition
        {
            get { return new Partition(PartitionName ?? string.Empty, null, null); }
        }

        /// <summary>
        /// The value of the property of that name; null when there is no such property.
        /// </summary>
        public object GetValueByPropertyName(string propertyName)
        {
            return GetType().GetProperty(propertyName)?.GetValue(this, null);
        }
    }
}
