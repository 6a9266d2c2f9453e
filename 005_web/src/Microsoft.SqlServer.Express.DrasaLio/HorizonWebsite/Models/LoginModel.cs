using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Web.Models
{
    /// <summary>
    /// The model behind the login page
    /// </summary>
    public class LoginModel
    {
        [Required]
        public string UserName { get; set; }

        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string Datasource { get; set; }

        public IEnumerable<SelectListItem> Datasources { get; set; } = new List<SelectListItem>();

        public Guid ReportToRun { get; set; }
    }
}
