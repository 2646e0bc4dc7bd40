// Stand-in for the client of the user directory service (UserComm / Employee): looks the account
// up in data/users.txt instead of asking the service.
using System;

namespace NORSATIX.Isor.Common.Services
{
    public class Employee
    {
        /// <summary>
        /// Id zamestnance v adresari; null, kdyz adresar ucet nezna.
        /// </summary>
        public int? EmployeeId { get; set; }

        public string AuthName { get; set; }
    }

    public class UserComm
    {
        public Employee GetUser(string authName)
        {
            Employee employee = new Employee { AuthName = authName };
            foreach (string[] row in DataFile.Read("users.txt"))
            {
                if (string.Equals(row[0], authName, StringComparison.OrdinalIgnoreCase))
                    employee.EmployeeId = int.Parse(row[1]);
            }
            return employee;
        }
    }
}
