/*
 * Reads plan data through the authorized ExecuteAsync, returning a list from the plans resource
 * and a single plan from the plan resource.
 */
using BrariVo.Data.Core;
using ZalbeVo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVo.Data.Services
{
    public class PlanService: AuthorizedServiceBase, IPlanService
    {
        public PlanService(IBrariVoContextLocator contextLocator): base(contextLocator) { }

        public async Task<List<BrariVoPlan>> GetPlans()
        {
            return await this.ExecuteAsync<List<BrariVoPlan>>("plans");
        }

        public async Task<BrariVoPlan> GetPlan()
        {
            return await this.ExecuteAsync<BrariVoPlan>("plan");
        }
    }
}
