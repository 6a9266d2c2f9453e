/*
 * Exposes the DevExpress query builder endpoints through an MVC controller that only forwards its
 * injected service to the base class.
 */
using DevExpress.AspNetCore.Reporting.QueryBuilder;
using Microsoft.AspNetCore.Mvc;

public class CustomQueryBuilderController : QueryBuilderController {
    public CustomQueryBuilderController(DevExpress.AspNetCore.Reporting.QueryBuilder.Native.Services.IQueryBuilderMvcControllerService controllerService) : base(controllerService) {
    }
}
