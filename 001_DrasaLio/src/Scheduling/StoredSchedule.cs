using System;
using System.ComponentModel.DataAnnotations;
namespace DrasaLio.Scheduling {
	public class StoredSchedule {
	        public Guid ID { get; set; } = Guid.NewGuid();
	
	        public string Name { get; set; }
	        public string ScheduleXml { get; set; }
	
        [Key]
        public int key { get; set; }

    }
}
