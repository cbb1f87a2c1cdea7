-- The network provider script (ZAP.Network.ZNetworkProvider loads it as "LNetworks"), in its
-- plainest working form: every network belongs to one open provider that needs no credentials
-- and whose access is free, and a network check is one HTTP GET to the service (the registry's
-- Service.Primary plus WiFi/Check) that passes when the answer is a 200.
-- It uses what the firmware gives scripts (stand-in: stubs/native/lua.c): zap.http_get,
-- zap.http_status, zap.registry and zap.log.

local kProvider = "Open"
local kScript = "LNetworks"
local kCheckPath = "WiFi/Check"

-- ZAP.Network.ZNetworkAccessPolicy
local Policy = { Denied = -1, Generic = 0, Free = 1 }
-- ZAP.Network.ZWiFiSetupStatus
local Status = { Unknown = 0, Connected = 7, Failed = 8 }

-- the base name of a provider's icon (none: the code then shows no provider icon)
function NetworkIconPath(provider)
	return nil
end

function NetworkPolicyLookup(provider)
	return Policy.Free
end

-- name, icon, policy, script of the provider running a network
function NetworkMatch(essid)
	return kProvider, nil, Policy.Free, kScript
end

theNetworkProvider = {}

-- the network the next check is for
function NetworkSelect(essid)
	theNetworkProvider.essid = essid
end

-- the credential inputs as a comma list under "fields" (none for an open network)
function theNetworkProvider:GetCredentialInputs()
	return { fields = "" }
end

function theNetworkProvider:SetCredentials(credentials)
	self.credentials = credentials
end

function theNetworkProvider:CheckNetwork()
	local base = zap.registry("Service.Primary")
	if not base or base == "" then
		zap.log("LNetworks: no Service.Primary in the registry: no network check sent")
		return
	end
	if base:sub(-1) ~= "/" then base = base .. "/" end
	self.request, self.requestId = zap.http_get(base .. kCheckPath)
	if not self.request then
		zap.log("LNetworks: the network check was not sent: " .. tostring(self.requestId))
		self.requestId = nil
	end
end

-- handled, ZWiFiSetupStatus: Connected on a 200 to the check, else Failed; not handled (false,
-- Unknown) for a response to another request
function theNetworkProvider:HandleResponse(response)
	if not self.request then return false, Status.Unknown end
	local status, err, id = zap.http_status(response)
	if id ~= self.requestId then return false, Status.Unknown end
	if err == 0 and status == 200 then return true, Status.Connected end
	return true, Status.Failed
end

function theNetworkProvider:GetPolicy()
	return Policy.Free
end

function theNetworkProvider:Done(forceLog)
	if forceLog then
		zap.log("LNetworks: the check of " .. tostring(self.essid) .. " is done")
	end
	self.request, self.requestId = nil, nil
end
