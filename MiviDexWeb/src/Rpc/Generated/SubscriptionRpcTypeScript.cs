namespace MiviDex.Web.Rpc.Generated;

public static class SubscriptionRpcTypeScript
{
    public const string Source = """

// Auto-generated RPC client for subscription
// DO NOT EDIT — regenerate from C# interface ISubscriptionRpc

import { RpcClient, FlatBufferReader, FlatBufferWriter } from '@nordetec/rpc';
import type { RpcSubscription } from '@nordetec/rpc';

export interface BillingCycleDto {
  interval: string;
  frequency: number;
}

export interface CheckoutResultDto {
  success: boolean;
  checkoutUrl?: string | null;
  error?: string | null;
}

export interface PlanPricingDto {
  plan: string;
  monthlyPrice: string;
  yearlyPrice: string;
  features: (string | null)[];
}

export interface PortalResultDto {
  success: boolean;
  portalUrl?: string | null;
  error?: string | null;
}

export interface PricingCatalogDto {
  plans: PlanPricingDto[];
}

export interface ScheduledChangeDto {
  action: string;
  effectiveAt?: string | null;
}

export interface SubscriptionStatusDto {
  plan?: string | null;
  status?: string | null;
  cost?: string | null;
  currency?: string | null;
  nextBillingDate?: string | null;
  features: (string | null)[];
  billingCycle: BillingCycleDto | null;
  scheduledChange: ScheduledChangeDto | null;
}

function decodeBillingCycleDto(r: FlatBufferReader): BillingCycleDto {
  return {
    interval: r.readString(0) ?? '',
    frequency: r.readInt(1),
  };
}

function decodeCheckoutResultDto(r: FlatBufferReader): CheckoutResultDto {
  return {
    success: r.readBool(0),
    checkoutUrl: r.readString(1),
    error: r.readString(2),
  };
}

function decodePlanPricingDto(r: FlatBufferReader): PlanPricingDto {
  return {
    plan: r.readString(0) ?? '',
    monthlyPrice: r.readString(1) ?? '',
    yearlyPrice: r.readString(2) ?? '',
    features: r.readStringVector(3) ?? [],
  };
}

function decodePortalResultDto(r: FlatBufferReader): PortalResultDto {
  return {
    success: r.readBool(0),
    portalUrl: r.readString(1),
    error: r.readString(2),
  };
}

function decodePricingCatalogDto(r: FlatBufferReader): PricingCatalogDto {
  return {
    plans: r.readTableVector(0, decodePlanPricingDto) ?? [],
  };
}

function decodeScheduledChangeDto(r: FlatBufferReader): ScheduledChangeDto {
  return {
    action: r.readString(0) ?? '',
    effectiveAt: r.readString(1),
  };
}

function decodeSubscriptionStatusDto(r: FlatBufferReader): SubscriptionStatusDto {
  return {
    plan: r.readString(0),
    status: r.readString(1),
    cost: r.readString(2),
    currency: r.readString(3),
    nextBillingDate: r.readString(4),
    features: r.readStringVector(5) ?? [],
    billingCycle: r.readTable(6, decodeBillingCycleDto),
    scheduledChange: r.readTable(7, decodeScheduledChangeDto),
  };
}

function buildBillingCycleDto_Args(v: BillingCycleDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.interval);
  writer.writeInt(1, v.frequency);
  return writer.finish(2);
}

function buildCheckoutResultDto_Args(v: CheckoutResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.checkoutUrl);
  writer.writeString(2, v.error);
  return writer.finish(3);
}

function buildPlanPricingDto_Args(v: PlanPricingDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.plan);
  writer.writeString(1, v.monthlyPrice);
  writer.writeString(2, v.yearlyPrice);
  writer.writeStringVector(3, v.features);
  return writer.finish(4);
}

function buildPortalResultDto_Args(v: PortalResultDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeBool(0, v.success);
  writer.writeString(1, v.portalUrl);
  writer.writeString(2, v.error);
  return writer.finish(3);
}

function buildPricingCatalogDto_Args(v: PricingCatalogDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeTableVector(0, v.plans.map((e: any) => buildPlanPricingDto_Args(e)));
  return writer.finish(1);
}

function buildScheduledChangeDto_Args(v: ScheduledChangeDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.action);
  writer.writeString(1, v.effectiveAt);
  return writer.finish(2);
}

function buildSubscriptionStatusDto_Args(v: SubscriptionStatusDto): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.plan);
  writer.writeString(1, v.status);
  writer.writeString(2, v.cost);
  writer.writeString(3, v.currency);
  writer.writeString(4, v.nextBillingDate);
  writer.writeStringVector(5, v.features);
  if (v.billingCycle) writer.writeTable(6, buildBillingCycleDto_Args(v.billingCycle));
  if (v.scheduledChange) writer.writeTable(7, buildScheduledChangeDto_Args(v.scheduledChange));
  return writer.finish(8);
}

export interface GetPricingParams {
  currency: string;
}

export interface CreateCheckoutParams {
  plan: string;
  interval: string;
  referralCode?: string;
}

function buildGetPricing_Args(v: GetPricingParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.currency);
  return writer.finish(1);
}

function buildCreateCheckout_Args(v: CreateCheckoutParams): Uint8Array {
  const writer = new FlatBufferWriter();
  writer.writeString(0, v.plan);
  writer.writeString(1, v.interval);
  writer.writeString(2, v.referralCode);
  return writer.finish(3);
}

export interface SubscriptionRpc {
  getStatus(): Promise<SubscriptionStatusDto>;
  getPricing(currency: string): Promise<PricingCatalogDto>;
  createCheckout(plan: string, interval: string, referralCode?: string): Promise<CheckoutResultDto>;
  getPortalUrl(): Promise<PortalResultDto>;
}

export function createSubscriptionRpc(client: RpcClient): SubscriptionRpc {
  return {
    getStatus() {
      return client.rpc('subscription.get_status', {  }, undefined, (data) => decodeSubscriptionStatusDto(new FlatBufferReader(data)));
    },
    getPricing(currency) {
      return client.rpc('subscription.get_pricing', { currency }, buildGetPricing_Args, (data) => decodePricingCatalogDto(new FlatBufferReader(data)));
    },
    createCheckout(plan, interval, referralCode) {
      return client.rpc('subscription.create_checkout', { plan, interval, referralCode }, buildCreateCheckout_Args, (data) => decodeCheckoutResultDto(new FlatBufferReader(data)));
    },
    getPortalUrl() {
      return client.rpc('subscription.get_portal_url', {  }, undefined, (data) => decodePortalResultDto(new FlatBufferReader(data)));
    },
  };
}

""";
}
